/*
 * Backs the property dialog for one monitored computer, editing the ComputersSettings.ComputerInfo
 * found in DataObject. On Load, each tab (credentials, licensing type, event logs, text logs,
 * syslog, SNMP traps, audit checks) is filled from ComputerInfo, then UpdateDialog sets which
 * controls are enabled and IsDirty is reset. Most control events go through OnChange, which
 * re-runs UpdateDialog and marks the page dirty. DComputerProperties_ValidateData runs the per-tab
 * checks together with an OS-version probe on a BackgroundWorker, and DComputerProperties_SaveData
 * copies each tab back into ComputerInfo. Some state lives in fields between dialogs and save: the
 * virtual-log flag, the multibyte decoding settings, pending check result types and whether the
 * password was retyped.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Computers.UserControls;
using System.Diagnostics;
using System.IO;
using System.Xml;
using selmcrmi;
using CommonUtils;
using Computers.Data;
using General;
using ComputersSettings = selmcrmi.ComputersSettings;
using DbStructure = selmcrmi.DbStructure;
using Authentication = selmcrmi.Authentication;
using SyslogConfig = selmcrmi.SyslogConfig;
using TextLogsConfig = selmcrmi.TextLogsConfig;

namespace Computers
{
	public partial class DComputerProperties : CommonUtils.PropertyPage.PropertyPageBase
	{
		protected const int UNKNOWN_OS = 0;
		protected const int WIN_OS_SERVER = 1;
		protected const int WIN_OS_WORKSTATION = 2;
		protected const int NON_WIN_OS = 4;
		protected const int DEFAULT_SERVER = 8;

		/// <summary>
		/// Code page chosen in the advanced syslog dialog; -1 is the value saved when multibyte
		/// decoding is off.
		/// </summary>
		private int codePage = -1;

		/// <summary>
		/// Tag of the event-log list entry whose removal also clears isVirtualLogChecked in
		/// btnRemoveEvtLog_Click.
		/// </summary>
		Guid virtualLogsId = new Guid("EA719865-4729-4c41-87D4-5F27EEE6CCEF");
		/// <summary>
		/// Written by the OS-probe worker's completion handler and read by
		/// DComputerProperties_ValidateData once the worker has stopped; a cancelled probe leaves
		/// it false.
		/// </summary>
		bool isOSVersionValid = true;
		/// <summary>
		/// Becomes true once the logon password box is edited, so CheckOSComputer uses the typed
		/// password instead of the stored one behind the placeholder text.
		/// </summary>
		bool IsPasswordChange = false;
		/// <summary>
		/// Multibyte decoding flag for syslog, held here between the advanced dialog and
		/// SaveSyslogPage because no control on the page shows it.
		/// </summary>
		bool isDecodeChecked = false;
		bool isUnderServerProfile = false;
		/// <summary>
		/// Virtual-log choice from the event-log selection dialog; SaveEvtLogPage writes it to
		/// ComputerInfo.ChecksEnabled when event-log settings are inherited.
		/// </summary>
		bool isVirtualLogChecked = false;
		CalvaTro.IFramework framework = null;
        /// <summary>
        /// Pending result-type changes keyed by check name, filled by the audit context menu
        /// handlers and written to the check files by SaveChecks; stays null until the first
        /// change.
        /// </summary>
        private Dictionary<string,int> checks;


        /// <summary>
        /// Copied from DSelectEvtLog after each run of that dialog, whether it was accepted or
        /// cancelled.
        /// </summary>
        private bool customLogAdded;
		/// <summary>
		/// Set by the caller before the dialog loads; it decides whether the text-log panel or the
		/// feature-disabled notice is shown and whether that page is loaded and saved.
		/// </summary>
		private bool isW3CEnabled;
		private bool isSyslogsEnable;
		/// <summary>
		/// Help file path and topic id, both filled by LoadHelpTopics each time the audit help link
		/// is clicked.
		/// </summary>
		private string helpFile;
		private string helpTopicGeneral;
      
        public DComputerProperties()
		{
			InitializeComponent();
			// The W3C folder list's context menu gets the framework's own renderer; the audit
			// context menu keeps the default one.
			this.contextMenuStripW3C.Renderer = new CalvaTro.UI.ToolStrips.ContextMenuStripRenderer();
		}

		public CalvaTro.IFramework Framework
		{
			get { return framework; }
			set { framework = value; }
		}

		/// <summary>
		/// Set by the caller; used when loading the licensing type, when validating license counts
		/// and when the inherit box decides which tabs to show.
		/// </summary>
		public bool IsUnderServerProfile
		{
			get { return isUnderServerProfile; }
			set { isUnderServerProfile = value; }
		}

		/// <summary>
		/// Returns null when DataObject is not a ComputerInfo, so every method that reads it
		/// expects the caller to have set a ComputerInfo first.
		/// </summary>
		private ComputersSettings.ComputerInfo ComputerInfo
		{
			get	{ return DataObject as ComputersSettings.ComputerInfo; }
		}

		/// <summary>
		/// The getter reads each list item's Tag as a Guid; the setter clears the list and adds one
		/// item per id, looked up in the database structure info.
		/// </summary>
		private List<Guid> SelectedEvtLogs
		{
			get
			{
				List<Guid> result = new List<Guid>();
				foreach(ListViewItem item in lvEventLogs.Items)
				{
					result.Add((Guid) item.Tag);
				}
				return result;
			}
			set
			{
				lvEventLogs.Items.Clear();
				foreach (Guid logTypeId in value)
				{
					DbStructure.LogTableInfo tableInfo = DbStructure.DbStructureInfo.GetLogTableInfoById(logTypeId);
					string displayString = tableInfo.DisplayString;
					// An empty display string falls back to the log name; when both are empty the
					// id is skipped, so the getter will not return it afterwards.
					if (String.IsNullOrEmpty(displayString))
						displayString = tableInfo.LogName;
					if (!String.IsNullOrEmpty(displayString))
					{
						ListViewItem item = lvEventLogs.Items.Add(displayString);
						// Image 4 is the event-log icon in the shared image list set up in the
						// designer.
						item.ImageIndex = 4;
						item.Tag = logTypeId;
					}
				}
			}
		}

		public bool CustomLogAdded
		{
			get { return customLogAdded; }
			set { customLogAdded = value;}
		}

		public bool IsW3CEnabled
		{
			get { return isW3CEnabled; }
			set { isW3CEnabled = value; }
		}

		public bool IsSyslogsEnable
		{
			get { return isSyslogsEnable; }
			set { isSyslogsEnable = value; }
		}

		/// <summary>
		/// Fills the parsing-schema combos before loading so LoadW3CPage and LoadSyslogPage can
		/// select a stored index, then loads every tab, updates enabled states and clears the dirty
		/// flag that the loading itself set.
		/// </summary>
		private void DComputerProperties_Load(object sender, EventArgs e)
		{
			this.StartPosition = FormStartPosition.CenterParent;
            this.syslogParsingSchema.Items.Clear();
            this.syslogParsingSchema.Items.AddRange(SyslogConfig.SchemaCollection.Instance.GetNames().ToArray());
            // Index 0 is selected first so the combo still has a choice when its page is not
            // loaded because the feature is disabled.
            this.syslogParsingSchema.SelectedIndex = 0;

            this.w3cParsingSchema.Items.Clear();
            this.w3cParsingSchema.Items.AddRange(TextLogsConfig.TextLogSchemaManager.SchemaNames.ToArray());
            this.w3cParsingSchema.SelectedIndex = 0;

            LoadProperties(ComputerInfo);
			UpdateDialog();
			// Setting checkboxes and texts during loading fires OnChange, so the dirty flag is
			// cleared only after everything is in place.
			IsDirty = false;
			CustomLogAdded = false;
            this.contextMenuStripAudit.Visible = false;

            // Each feature tab shows either its settings panel or the feature-disabled notice,
            // never both.
            this.panelW3C.Visible = IsW3CEnabled;
            this.featureDisabledW3C.Visible = !IsW3CEnabled;

            this.panelSyslog.Visible = IsSyslogsEnable;
            this.featureDisabledSyslog.Visible = !IsSyslogsEnable;

            // Loading the credentials page writes the placeholder into the password box, which
            // fires edLogonPassword_TextChanged; this reset keeps that from counting as a user
            // edit.
            IsPasswordChange = false;

            // The licensing-type tab is opened first, whatever tab order the designer set.
            this.tabProperties.SelectedTab = this.tabPageLicType;
		}

		/// <summary>
		/// Builds one list of rule folders per log type for the profile trees, then loads each
		/// page; the W3C and syslog pages are loaded only when their feature flags are set.
		/// </summary>
		private void LoadProperties(ComputersSettings.ComputerInfo ComputerInfo)
		{
            Dictionary<string, selmcrmi.RulesConfig.RuleFolder> folders = selmcrmi.RulesConfig.RulesConfig.RuleFoldersTree;
			selmcrmi.RulesConfig.RuleFolder rootFolder = null;
			List<selmcrmi.RulesConfig.RuleFolder> evtlogs = new List<selmcrmi.RulesConfig.RuleFolder>();
			List<selmcrmi.RulesConfig.RuleFolder> textlogs = new List<selmcrmi.RulesConfig.RuleFolder>();
			List<selmcrmi.RulesConfig.RuleFolder> snmp = new List<selmcrmi.RulesConfig.RuleFolder>();
			List<selmcrmi.RulesConfig.RuleFolder> syslogs = new List<selmcrmi.RulesConfig.RuleFolder>();
			// The first value the dictionary enumerates is taken as the root folder; only its
			// direct sub-folders are considered.
			foreach(selmcrmi.RulesConfig.RuleFolder item in folders.Values)
			{
				rootFolder = item;
				break;
			}
          
			foreach (selmcrmi.RulesConfig.RuleFolder item in rootFolder.SubFolders)
			{
				if (item.Name == selmcrmi.RulesConfig.RulesConfig.FOLDER_WINDOWS)
				{
					evtlogs.Add(item);
				}
				if (item.Name == selmcrmi.RulesConfig.RulesConfig.FOLDER_TEXT)
				{
					textlogs.Add(item);
				}
				if (item.Name == selmcrmi.RulesConfig.RulesConfig.FOLDER_SYSLOG)
				{
					syslogs.Add(item);
				}
				if (item.Name == selmcrmi.RulesConfig.RulesConfig.FOLDER_SNMP)
				{
					snmp.Add(item);
				}

				// A sub-folder whose name is not in DEFAULT_FOLDERS is shared by all four trees;
				// for example, a user folder next to the Windows folder ends up in the event-log
				// list along with the Windows folder and in each of the other three lists as well.
				if (!selmcrmi.RulesConfig.RulesConfig.DEFAULT_FOLDERS.Contains(item.Name))
				{
					evtlogs.Add(item);
					textlogs.Add(item);
					snmp.Add(item);
					syslogs.Add(item);
				}
			}

			this.Text = ComputerInfo.Name;

            // The audit tab is loaded before the event-log tab because both read
            // ComputerInfo.ChecksEnabled, and the event-log loader copies it into
            // isVirtualLogChecked.
            LoadESMAudit();
			LoadCredentialsPage(ComputerInfo);
			LoadLicensingType(ComputerInfo);
			LoadEvtLogPage(ComputerInfo, evtlogs);
			if (IsW3CEnabled)
			{
				LoadW3CPage(ComputerInfo, textlogs);
			}
			if (IsSyslogsEnable)
			{
				LoadSyslogPage(ComputerInfo, syslogs);
			}
			LoadSNMPTrapsPage(ComputerInfo, snmp);
		}

        /// <summary>
        /// The logon checkbox is derived from whether a user name is stored; a stored password is
        /// never shown, only the placeholder resource text.
        /// </summary>
        private void LoadCredentialsPage(ComputersSettings.ComputerInfo ComputerInfo)
		{
            this.chkInheritCredentials.Checked = ComputerInfo.InheritCredentials;
			// Reading UserName is wrapped so that an exception is only logged, leaving the
			// checkbox at its previous state.
			try
			{
			    this.chkLogonCredentials.Checked = !String.IsNullOrEmpty(ComputerInfo.UserName);
			}
			catch(Exception ex)
			{
                LANDETROLog.LogError(ex.Message);
			}
			if(this.chkLogonCredentials.Checked)
			{
				this.edLogonUserName.Text = ComputerInfo.UserName;				
				// The placeholder stands in for the stored password; SaveCredentialsPage writes a
				// password only when the box holds something else.
				this.edLogonPassword.Text = Computers.Properties.Resources.DummyPassword;
			}
			else
			{
				this.edLogonUserName.Text = "";
				this.edLogonPassword.Text = "";
			}
		}

		/// <summary>
		/// Description falls back to a resource default when empty. The inherit box and both radio
		/// buttons are reset first, so the assignments below raise CheckedChanged and their
		/// handlers add or remove the text-log, syslog and SNMP tabs to match the loaded type.
		/// </summary>
		private void LoadLicensingType(ComputersSettings.ComputerInfo ComputerInfo)
		{
			if (ComputerInfo.Description != "")
				this.edDescription.Text = ComputerInfo.Description;
			else
				this.edDescription.Text = Computers.Properties.Resources.ComputerDescription;

            this.chkInheritEvSourceType.Checked = false;
            this.rbServer.Checked = false;
            this.rbWks.Checked = false;
            // Keeps the remainder modulo 65536; for example 0x00020001 gives 1. A value of 1
            // forces the server choice and locks the panel, with a note title specific to that
            // case.
            int temp = ComputerInfo.MachineFunctionalType % 0x00010000;
            if (temp == 1)
            {
                chkInheritEvSourceType.Checked = false;
                rbWks.Checked = false;
                rbServer.Checked = true;
                pnlSourceType.Enabled = false;
                noteControl1.Title = Computers.Properties.Resources.LicenseNoteComputerPropOsServer;
            }
            else
            {
                pnlSourceType.Enabled = true;
                noteControl1.Title = Computers.Properties.Resources.LicenseNoteComputerPropIgnoreLogs;
                chkInheritEvSourceType.Checked = ComputerInfo.InheritIsServer;
                // When the type is inherited, the radio buttons show what the profile implies
                // (server under a server profile, workstation otherwise) and are disabled, as are
                // their labels.
                if (ComputerInfo.InheritIsServer)
                {
                    if (IsUnderServerProfile)
                        rbServer.Checked = true;
                    else
                        rbWks.Checked = true;

                    rbServer.Enabled = false;
                    lblWksLic.Enabled = false;
                    lblSvrLic.Enabled = false;
                    rbWks.Enabled = false;
                }
                else
                {
                    rbServer.Checked = ComputerInfo.IsServer;
                    rbWks.Checked = !ComputerInfo.IsServer;
                }
            }
		}

		/// <summary>
		/// Fills the event-log page; any exception is logged and leaves the remaining controls as
		/// they were.
		/// </summary>
		private void LoadEvtLogPage(ComputersSettings.ComputerInfo ComputerInfo, List<selmcrmi.RulesConfig.RuleFolder> folders)
		{
			try
			{
			    // LoadLogsList only fills an empty list, and the SelectedEvtLogs assignment below
			    // then clears it and replaces it with this computer's stored logs.
			    LoadLogsList();
				this.profilesTreeWin.RefreshProfiles(folders);
                this.chkInheritEventLogs.Checked = ComputerInfo.WindowsEventsInheritSettings;
                // Copies the audit enabled flag here because SaveEvtLogPage writes it back when
                // event-log settings are inherited.
                this.isVirtualLogChecked = this.ComputerInfo.ChecksEnabled;
                this.SelectedEvtLogs = this.ComputerInfo.WindowsEventsLogs;
                this.chkDeleteWin.Checked = ComputerInfo.WindowsPurgeEvents;
                this.chkWriteExtTags.Checked = ComputerInfo.WindowsWriteExtTags;
                this.rbArchiveAllWin.Checked = ComputerInfo.WindowsArchiveAllEvents;
                this.rbProcessWin.Checked = !ComputerInfo.WindowsArchiveAllEvents;

				this.profilesTreeWin.ProfilesList = ComputerInfo.Profiles;
			}
			catch(Exception ex)
			{
                LANDETROLog.LogError(ex.Message);
			}
		}

        /// <summary>
        /// Shows the audit interval, stored in seconds, in the largest unit that fits. An interval
        /// of 0 is first replaced by 43200 seconds (12 hours) and anything below 1 by 1; both
        /// replacements are written into ComputerInfo at load time.
        /// </summary>
        private void LoadESMAudit()
        {
            this.chkInheritESMAudit.Checked = this.ComputerInfo.InheritChecks;
            this.chkBoxESMAudit.Checked = this.ComputerInfo.ChecksEnabled;
            this.chkAuditThresholdEnabled.Checked = this.ComputerInfo.AuditThresholdEnabled;
           
            if (ComputerInfo.AuditThresholdInterval == 0)
            {
                ComputerInfo.AuditThresholdInterval = 720 * 60; // 12 hours
            }

            if (ComputerInfo.AuditThresholdInterval < 1)
            {
                ComputerInfo.AuditThresholdInterval = 1;
            }

            
            // Integer division drops the remainder: 43200 gives 12 hours (index 2), while 90
            // seconds shows as 1 minute (index 1) and is saved back as 60.
            if (ComputerInfo.AuditThresholdInterval < 60)
            {
                numericUpDownAuditThreshold.Value = ComputerInfo.AuditThresholdInterval;
                cbBoxAuditThreshold.SelectedIndex = 0;
            }
            else if (ComputerInfo.AuditThresholdInterval < 3600)
            {
                numericUpDownAuditThreshold.Value = ComputerInfo.AuditThresholdInterval / 60;
                cbBoxAuditThreshold.SelectedIndex = 1;
            }
            else
            {
                numericUpDownAuditThreshold.Value = ComputerInfo.AuditThresholdInterval / 3600;
                cbBoxAuditThreshold.SelectedIndex = 2;
            }
            
            this.LoadChecks();
        }


        /// <summary>
        /// Lists every internal check with its result-type description and its ticked state, taken
        /// from ComputerInfo.Checks.
        /// </summary>
        private void LoadChecks()
        {
            
            ListViewItem item = null;
            
            this.lvChecks.Items.Clear();

            List<string> internalChecks = selmcrmi.ChecksMgr.GetInternalChecks();

            foreach (string checkName in internalChecks)
            {
                item = new ListViewItem();
                item.Text = checkName;
                item.SubItems.Add(GetCheckTypeDescription(GetCheckType(checkName)));
                item.Checked = IsCheckSelected(checkName);
                // The Tag holds the check's result type as an int, or -1 when its file could not
                // be loaded; contextMenuStripAudit_Opening reads it back.
                item.Tag = GetCheckType(checkName);
                this.lvChecks.Items.Add(item);
            }
        }

        /// <summary>
        /// Only the local and remote result types have a description; any other value, including
        /// -1, gives an empty column.
        /// </summary>
        private string GetCheckTypeDescription(int checkType)
        {
            string description = "";
            switch (checkType)
            {
                case ((int) selmcrmi.CheckResultConstants.CheckResultLogTypeLocal):
                    description="Local Machine Log";
                    break;
                case ((int)selmcrmi.CheckResultConstants.CheckResultLogTypeRemote):
                    description="Remote Machine Log";
                    break;
                default:
                    break;
            }


            return description;
        }

        /// <summary>
        /// Returns -1 when the check file cannot be loaded.
        /// </summary>
        private int GetCheckType(string checkname)
        {
            selmcrmi.Check check = selmcrmi.ChecksMgr.LoadCheckFile(checkname, true);
            if (check != null)
            {
                return check.resultType;
            }
            else
            {
                return -1;
            }
        }

        private string GetCheckDescription(string checkname)
        {
            selmcrmi.Check check = selmcrmi.ChecksMgr.LoadCheckFile(checkname, true);
            if (check != null)
            {
                return check.CheckInfo;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Compares names ignoring case; a null Checks list means nothing is selected.
        /// </summary>
        private bool IsCheckSelected(string check)
        {
            bool isSelected = false;
            if (this.ComputerInfo.Checks != null)
            {
                foreach (string selectedCheck in this.ComputerInfo.Checks)
                {
                    if (String.Compare(selectedCheck, check, true) == 0)
                    {
                        isSelected = true;
                        break;
                    }
                }
            }
            return isSelected;
        }

		/// <summary>
		/// Only runs on an empty list, so calling it again keeps the items that are already there.
		/// </summary>
		private void LoadLogsList()
		{
			if (lvEventLogs.Items.Count == 0)
			{
				List<selmcrmi.DbStructure.LogTableInfo> logs = selmcrmi.DbStructure.DbStructureInfo.GetLogTablesInfo(selmcrmi.DbStructure.LogType.EventLog);
				foreach (selmcrmi.DbStructure.LogTableInfo log in logs)
				{
					ListViewItem item = lvEventLogs.Items.Add(log.DisplayString);
					item.ImageIndex = 4;
					item.StateImageIndex = 0;
					item.Tag = log.Id;
				}
			}
		}

        /// <summary>
        /// Each folder item uses the lower-cased path as its key, which btnAdd_Click looks up to
        /// refuse duplicates that differ only in case. A null folder list is replaced by an empty
        /// one on ComputerInfo itself.
        /// </summary>
        private void LoadW3CPage(ComputersSettings.ComputerInfo ComputerInfo, List<selmcrmi.RulesConfig.RuleFolder> folders)
		{
			try
			{
				lvFolders.Items.Clear();
				profilesTreeW3C.RefreshProfiles(folders);
				if (ComputerInfo.W3CFolders == null)
					ComputerInfo.W3CFolders = new List<string>();
				foreach (string item in ComputerInfo.W3CFolders)
				{
					ListViewItem lvitem = lvFolders.Items.Add(item.ToLowerInvariant(), item, 0);
					lvitem.ToolTipText = lvitem.Text;
				}
				this.chkInheritW3CLogs.Checked = ComputerInfo.W3CInheritSettings;
                this.chkDeleteW3C.Checked= ComputerInfo.W3cPurgeEvents;
                this.chkProcessSubDirs.Checked = ComputerInfo.W3cProcessSubdirs;
                this.rbArchiveW3C.Checked = ComputerInfo.W3cArchiveAll;
                this.rbProcessW3C.Checked = !ComputerInfo.W3cArchiveAll;

				this.profilesTreeW3C.ProfilesList = ComputerInfo.Profiles;
                // A stored index outside the combo's range throws, and the catch below logs it;
                // the profiles list has already been assigned by then.
                this.w3cParsingSchema.SelectedIndex = ComputerInfo.TextLogParseSchema;
			}
			catch(Exception ex)
			{
                LANDETROLog.LogError(ex.Message);
			}
		}

        /// <summary>
        /// The decoding flag and code page go into fields rather than controls; btnAdvanced_Click
        /// edits them and SaveSyslogPage writes them.
        /// </summary>
        private void LoadSyslogPage(ComputersSettings.ComputerInfo ComputerInfo,
                                    List<selmcrmi.RulesConfig.RuleFolder> folders)
		{
			try
			{
				profilesTreeSyslog.RefreshProfiles(folders);
				this.chkInheritSyslog.Checked = ComputerInfo.SyslogInheritSettings;
				this.chkEnableSyslog.Checked = ComputerInfo.SyslogProcessEvents;
                this.rbArchiveSyslog.Checked = ComputerInfo.SyslogArchiveAll;
                this.rbProcessSyslog.Checked = !ComputerInfo.SyslogArchiveAll;
                isDecodeChecked = ComputerInfo.SyslogDecodeMBCS;
                codePage = ComputerInfo.SyslogCodePage;
                this.profilesTreeSyslog.ProfilesList = ComputerInfo.Profiles;
                this.syslogParsingSchema.SelectedIndex = ComputerInfo.SyslogParseSchema;
			}
			catch(Exception ex)
			{
                LANDETROLog.LogError(ex.Message);
			}
		}

        /// <summary>
        /// The password box gets the placeholder only when decryption is on; otherwise it is left
        /// empty.
        /// </summary>
        private void LoadSNMPTrapsPage(ComputersSettings.ComputerInfo ComputerInfo,
                                       List<selmcrmi.RulesConfig.RuleFolder> folders)
		{
			try
			{
				profilesTreeSNMPTraps.RefreshProfiles(folders);
				this.chkInheritSNMPTraps.Checked = ComputerInfo.SNMPTrapsInheritSettings;
				this.chkEnableSNMPTraps.Checked = ComputerInfo.SNMPTrapsProcessEvents;
                this.chkDecryptSnmpMessages.Checked = ComputerInfo.SNMPTrapsDecodeMessages;
                this.edSnmpPassword.Text = this.chkDecryptSnmpMessages.Checked ? Computers.Properties.Resources.DummyPassword : "";
                this.rbArchiveSNMPTraps.Checked = ComputerInfo.SNMPTrapsArchiveAll;
                this.rbProcessSNMPTraps.Checked = !ComputerInfo.SNMPTrapsArchiveAll;
                this.profilesTreeSNMPTraps.ProfilesList = ComputerInfo.Profiles;
			}
			catch(Exception ex)
			{
				LANDETROLog.LogError(ex.Message);
			}
		}

        /// <summary>
        /// Saves each tab in a fixed order; the W3C and syslog pages are written only when their
        /// features are enabled, matching what Load read.
        /// </summary>
        private void DComputerProperties_SaveData(bool isNew, CommonUtils.PropertyPage.PropertyPageBase sender)
		{
            SaveCredentialsPage();
			SaveEvtLogPage();
			SaveLicenseTypePage();
			if (IsW3CEnabled)
			{
				SaveW3CPage();
			}
			if (IsSyslogsEnable)
			{
				SaveSyslogPage();
			}
			SaveSNMPTrapsPage();
            // The audit save comes after the event-log save because both write
            // ComputerInfo.ChecksEnabled, and when audit settings are not inherited this later
            // value wins.
            this.SaveESMAudit();
		}

        /// <summary>
        /// When audit settings are inherited, only the inherit flag is written and the stored
        /// checks, enabled flag and interval are left as they were.
        /// </summary>
        private void SaveESMAudit()
        {
            this.ComputerInfo.InheritChecks = this.chkInheritESMAudit.Checked;
            if (!this.chkInheritESMAudit.Checked)
            {
                this.ComputerInfo.ChecksEnabled = this.chkBoxESMAudit.Checked;
                if (!this.chkBoxESMAudit.Checked)
                {
                    // Turning the audit off stores an empty check list rather than the ticked
                    // items.
                    this.ComputerInfo.Checks = new List<string>();                                          
                }
                else
                {
                    this.ComputerInfo.Checks = GetSelectedChecks();
                }

                // Result-type changes made from the context menu are written to the check files
                // only here, and only when the audit is not inherited.
                if (checks != null && checks.Count > 0)
                {
                    SaveChecks();
                }

                ComputerInfo.AuditThresholdEnabled = chkAuditThresholdEnabled.Checked;
                // Converts back to seconds: 12 with index 2 gives 43200, 5 with index 1 gives 300.
                // With no selection (index -1) the stored interval is kept.
                switch (this.cbBoxAuditThreshold.SelectedIndex)
                {
                    case 0:
                        ComputerInfo.AuditThresholdInterval=(int) numericUpDownAuditThreshold.Value;
                        break;
                    case 1:
                        ComputerInfo.AuditThresholdInterval = (int) numericUpDownAuditThreshold.Value*60;
                        break;
                    case 2:
                        ComputerInfo.AuditThresholdInterval = (int) numericUpDownAuditThreshold.Value*3600;
                        break;
                }
             }
      }

        /// <summary>
        /// Each changed check is loaded from its file, given the new result type and saved again
        /// under the same name.
        /// </summary>
        private void SaveChecks()
        {
            selmcrmi.Check check;
            foreach (string checkName in checks.Keys)
            {
                check = selmcrmi.ChecksMgr.LoadCheckFile(checkName,true);
                check.ResultType = checks[checkName];
                selmcrmi.ChecksMgr.SaveCheckFile(checkName, check,true);
            }

        }

        /// <summary>
        /// A user name is stored only with the logon box ticked; unticking it blanks both name and
        /// password.
        /// </summary>
        private void SaveCredentialsPage()
		{
            ComputerInfo.InheritCredentials = chkInheritCredentials.Checked;
			if(chkLogonCredentials.Checked)
			{
				ComputerInfo.UserName = edLogonUserName.Text;
				// The placeholder means the password was not retyped, so the stored one is kept.
				if(edLogonPassword.Text != Computers.Properties.Resources.DummyPassword)
				{
					ComputerInfo.Password = edLogonPassword.Text;
				}
			}
			else
			{
				ComputerInfo.UserName = "";
				ComputerInfo.Password = "";
			}
		}

        /// <summary>
        /// The explicit server choice is stored only when not inheriting; inheriting leaves
        /// IsServer unchanged.
        /// </summary>
        private void SaveLicenseTypePage()
		{
            ComputerInfo.Description = edDescription.Text;
			if (chkInheritEvSourceType.Checked)
			{
                ComputerInfo.InheritIsServer = true;
			}
			else
			{
                ComputerInfo.InheritIsServer = false;
                ComputerInfo.IsServer = rbServer.Checked;
			}
		}

        /// <summary>
        /// Writes the event-log settings and rebuilds the profile list from the event-log tree;
        /// exceptions are logged and stop the remaining assignments.
        /// </summary>
        private void SaveEvtLogPage()
		{
			try
			{
				ComputerInfo.WindowsEventsInheritSettings = chkInheritEventLogs.Checked;
				ComputerInfo.WindowsEventsLogs = SelectedEvtLogs;
                ComputerInfo.WindowsPurgeEvents = this.chkDeleteWin.Checked;
				ComputerInfo.WindowsWriteExtTags = chkWriteExtTags.Checked;
				ComputerInfo.WindowsArchiveAllEvents = rbArchiveAllWin.Checked;
                // The virtual-log choice is kept only when event-log settings are inherited;
                // otherwise false is written here, which SaveESMAudit may then overwrite.
                ComputerInfo.ChecksEnabled = (chkInheritEventLogs.Checked) ? this.isVirtualLogChecked : false;
                
                // The shared profile list is cleared only here. The W3C, syslog and SNMP saves
                // that follow append their trees' profiles to it, so this save must run first.
                ComputerInfo.Profiles.Clear();
				ComputerInfo.Profiles.AddRange(profilesTreeWin.ProfilesList);	
			}
			catch(Exception ex)
			{
                LANDETROLog.LogError(ex.Message);
			}
		}
        
        /// <summary>
        /// Rebuilds the folder list from the list view's item texts, reusing the existing list when
        /// there is one.
        /// </summary>
        private void SaveW3CPage()
		{
			try
			{
				ComputerInfo.W3CInheritSettings = chkInheritW3CLogs.Checked;
				if (ComputerInfo.W3CFolders == null)
					ComputerInfo.W3CFolders = new List<string>();
				else
					ComputerInfo.W3CFolders.Clear();
				foreach (ListViewItem item in lvFolders.Items)
				{
					ComputerInfo.W3CFolders.Add(item.Text);
				}
                ComputerInfo.W3cPurgeEvents= chkDeleteW3C.Checked;
                ComputerInfo.W3cProcessSubdirs = chkProcessSubDirs.Checked;
                ComputerInfo.W3cArchiveAll = rbArchiveW3C.Checked;

                // Appends to the profile list that SaveEvtLogPage has just cleared and refilled.
                ComputerInfo.Profiles.AddRange(profilesTreeW3C.ProfilesList);
                ComputerInfo.TextLogParseSchema = this.w3cParsingSchema.SelectedIndex;
			}
			catch(Exception ex)
			{
                LANDETROLog.LogError(ex.Message);
			}
		}
        
        /// <summary>
        /// Writes the syslog settings, including the decoding values held in fields since the last
        /// advanced dialog.
        /// </summary>
        private void SaveSyslogPage()
		{
			try
			{
				ComputerInfo.SyslogInheritSettings = chkInheritSyslog.Checked;
				ComputerInfo.SyslogProcessEvents = chkEnableSyslog.Checked;
				ComputerInfo.SNMPTrapsDecodeMessages = chkDecryptSnmpMessages.Checked;
                ComputerInfo.SyslogDecodeMBCS = isDecodeChecked;
                // The code page is stored only while decoding is on; otherwise -1 is written,
                // which is also the field's starting value.
                if (isDecodeChecked)
                {
                    ComputerInfo.SyslogCodePage = codePage;
                }
                else
                {
                    ComputerInfo.SyslogCodePage = -1;
                }
                ComputerInfo.SyslogParseSchema = this.syslogParsingSchema.SelectedIndex;
                ComputerInfo.SyslogArchiveAll = rbArchiveSyslog.Checked;

				ComputerInfo.Profiles.AddRange(profilesTreeSyslog.ProfilesList);
			}
			catch(Exception ex)
			{
				LANDETROLog.LogError(ex.Message);
			}
		}

        /// <summary>
        /// Writes the SNMP trap settings and appends this tree's profiles to the shared list.
        /// </summary>
        private void SaveSNMPTrapsPage()
		{
			try
			{
				ComputerInfo.SNMPTrapsInheritSettings = chkInheritSNMPTraps.Checked;
				ComputerInfo.SNMPTrapsProcessEvents = chkEnableSNMPTraps.Checked;
                ComputerInfo.SNMPTrapsArchiveAll = rbArchiveSNMPTraps.Checked;

				ComputerInfo.Profiles.AddRange(profilesTreeSNMPTraps.ProfilesList);
                // A new password is stored only when decryption is on and the box holds something
                // other than the placeholder; otherwise the stored password is kept.
                if (ComputerInfo.SNMPTrapsDecodeMessages && this.edSnmpPassword.Text != Computers.Properties.Resources.DummyPassword)
                {
                    ComputerInfo.SNMPTrapsDecodePassword = this.edSnmpPassword.Text;
                }   
			}
			catch(Exception ex)
			{
                LANDETROLog.LogError(ex.Message);
			}
		}

		/// <summary>
		/// Starts the OS probe on the worker, runs the per-tab checks on the UI thread meanwhile,
		/// then waits for the probe before deciding the result.
		/// </summary>
		private bool DComputerProperties_ValidateData()
		{
			bool result = false;
			isOSVersionValid = true;
			if (backgroundWorkerCheckOS.IsBusy)
			{
				backgroundWorkerCheckOS.CancelAsync();
			}
			// CheckOSComputer may contact the remote machine, so it runs on the worker while the
			// tab checks and their message boxes run here.
			backgroundWorkerCheckOS.RunWorkerAsync();

            // The && chain stops at the first failing check, so the user sees one message and is
            // taken to the tab that check switched to.
            if (ValidateCredentialsPage() && ValidateEventLogsPage() && ValidateESMAudit()
				&& ValidateW3CPage() && ValidateSyslogPage() && ValidateSNMPTrapsPage()
                && ValidateLicense())
			{
				result = true;
			}
			// On a failed validation the OS probe is cancelled; its completed handler then sets
			// isOSVersionValid to false, but no second message is shown because result is already false.
			if (!result)
			{
				backgroundWorkerCheckOS.CancelAsync();
			}
			// The form is disabled with a wait cursor while the probe finishes; the completion
			// handler also restores both.
			Enabled = false;
			UseWaitCursor = true;
			// Application.DoEvents pumps messages so RunWorkerCompleted, which is raised on the UI
			// thread, can run and IsBusy becomes false.
			while (backgroundWorkerCheckOS.IsBusy)
			{
				Application.DoEvents();
			}
			Enabled = true;
			UseWaitCursor = false;
			// A failed probe adds its own message only when every tab check passed; for example,
			// tab checks passing with a probe result of false shows the OS-version warning and
			// returns false.
			if (!isOSVersionValid)
			{
				if (result == true)
				{
					result = false;
					MessageBox.Show(
						String.Format(Computers.Properties.Resources.OSVersionWrong, "\n"), 
						Computers.Properties.Resources.ApplicationCaptation,
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			return result;
		}

		private bool ValidateOSVersion()
		{
			bool result = CheckOSComputer();
			if (!result)
			{
				MessageBox.Show(
					String.Format(Computers.Properties.Resources.OSVersionWrong, "\n"), 
					Computers.Properties.Resources.ApplicationCaptation,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			return result;
		}

        /// <summary>
        /// The user name is checked only when credentials are neither inherited nor turned off.
        /// Trimming writes back to the box, which fires OnChange and marks the page dirty.
        /// </summary>
        private bool ValidateCredentialsPage()
		{
			if(!chkInheritCredentials.Checked && chkLogonCredentials.Checked)
			{
				edLogonUserName.Text = edLogonUserName.Text.Trim();
				if(edLogonUserName.Text.Length == 0)
				{
					tabProperties.SelectedTab = tabPageCredentials;
					MsgBox.Show(this, Computers.Properties.Resources.InvalidUserName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					edLogonUserName.Focus();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A machine has SQL Server settings when a server is registered under exactly its name or
		/// under a name starting with it and a backslash, so "SRV1" matches both "SRV1" and
		/// "SRV1\INST".
		/// </summary>
		private bool HasSqlServerSettings(string compName)
		{
			bool result = false;
			selmcrmi.SQLServerAudit.SQLServerAuditSettings sqlServerSettings = selmcrmi.SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();
			if (sqlServerSettings.LookupServerByName(compName) != null
				|| sqlServerSettings.LookupServerStartingWith(compName + "\\") != null)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Checks that moving the machine between server and workstation types stays within the
		/// license's counts. All checks are skipped when the functional type modulo 65536 is 1,
		/// because that case is always treated as a server.
		/// </summary>
		private
			bool ValidateLicense()
		{
            const string strLogLicensing = "Checking licensing for machine {0} >>";
			LANDETROLog.LogInfo(strLogLicensing, ComputerInfo.Name);
			selmcrmi.Licensing licensing = new selmcrmi.Licensing();
			General.LicenseValidator licValidator = new General.LicenseValidator(licensing.LicenseKey);
			int allowedServerCount = licValidator.ServersAllowed;
			int allowedWksCount = licValidator.WorkstationsAllowed;
            // Same remainder as in LoadLicensingType, written here in decimal.
            int computerLicType = ComputerInfo.MachineFunctionalType % 65536;
            if (computerLicType != 1)
            {
                // The saved state is server (explicit, or inherited under a server profile) and
                // the new choice is workstation (inherited under a non-server profile, or
                // explicit). A machine with SQL Server settings may not become a workstation at
                // all.
                if (!ComputerInfo.InheritIsServer && ComputerInfo.IsServer
                    || ComputerInfo.InheritIsServer && IsUnderServerProfile)
                {
                    if ((chkInheritEvSourceType.Checked && !IsUnderServerProfile)
                        || (!chkInheritEvSourceType.Checked && rbWks.Checked))
                    {
                        LANDETROLog.LogInfo("Machine licensing type is changing to workstation >>");
                        if (HasSqlServerSettings(ComputerInfo.Name))
                        {
                            MsgBox.Show(Computers.Properties.Resources.LicenseAlreadySql,
                                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            LANDETROLog.LogInfo("Machine has sql settings >>");
                            return false;
                        }

                        // The count is compared as if this machine were added: with 10 allowed and
                        // 10 already in use, 11 > 10 refuses the change.
                        if (selmcrmi.ComputerTypes.WorkstationsCount + 1 > allowedWksCount)
                        {
                            MsgBox.Show(Computers.Properties.Resources.LicenseWksExceed,
                                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            LANDETROLog.LogInfo("Workstation license limit exceeds");
                        	tabProperties.SelectedTab = tabPageLicType;
                            pnlSourceType.Focus();
                            return false;
                        }
                    }
                }

                // The saved state is workstation by inheritance; since IsUnderServerProfile is
                // false in this branch, only an explicit server choice matches the inner
                // condition.
                if (ComputerInfo.InheritIsServer && !IsUnderServerProfile)
                {
                    if ((chkInheritEvSourceType.Checked && IsUnderServerProfile)
                        || (!chkInheritEvSourceType.Checked && rbServer.Checked))
                    {
                        LANDETROLog.LogInfo("Machine licensing type is changing to server >>");
                        if (!HasSqlServerSettings(ComputerInfo.Name))
                        {
                            if (selmcrmi.ComputerTypes.ServersCount + 1 > allowedServerCount)
                            {
                            	tabProperties.SelectedTab = tabPageLicType;
                                LANDETROLog.LogInfo("Server license limit exceeds");
                            	pnlSourceType.Focus();
                            	MsgBox.Show(this, string.Format(Computers.Properties.Resources.LicenseSvrExceed, allowedServerCount),
                                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                        }
                    }
                }

                // The saved state is an explicit workstation; the same server-count rule applies
                // as in the branch above.
                if (!ComputerInfo.InheritIsServer && !ComputerInfo.IsServer)
                {
                    if ((chkInheritEvSourceType.Checked && IsUnderServerProfile)
                        || (!chkInheritEvSourceType.Checked && rbServer.Checked))
                    {
                        LANDETROLog.LogInfo("Machine licensing type is changing to server >>");
                        if (!HasSqlServerSettings(ComputerInfo.Name))
                        {
                            if (selmcrmi.ComputerTypes.ServersCount + 1 > allowedServerCount)
                            {
                                tabProperties.SelectedTab = tabPageLicType;
                                LANDETROLog.LogInfo("Server license limit exceeds");
                                pnlSourceType.Focus();
                                MsgBox.Show(this, string.Format(Computers.Properties.Resources.LicenseSvrExceed, allowedServerCount),
                                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return false;
                            }
                        }
                    }
                }
            }

			return true;
		}

		/// <summary>
		/// A profile must be chosen only when the tree is enabled, which UpdateDialog allows only
		/// when not inheriting, when logs are listed and when processing is selected, and when the
		/// tree has nodes.
		/// </summary>
		private bool ValidateEventLogsPage()
		{
			if (profilesTreeWin.Enabled && profilesTreeWin.Nodes.Count > 0 && profilesTreeWin.ProfilesList.Count == 0)
			{
				tabProperties.SelectedTab = tabPageProfiles;
				MsgBox.Show(Computers.Properties.Resources.SelectProfiles, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				profilesTreeWin.Focus();
				return false;
			}
			return true;
		}

		private bool ValidateW3CPage()
		{
            if (profilesTreeW3C.Enabled && profilesTreeW3C.Nodes.Count > 0 && profilesTreeW3C.ProfilesList.Count == 0)
			{
                tabProperties.SelectedTab = tabPageFolders;
				MsgBox.Show(Computers.Properties.Resources.SelectProfiles, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				profilesTreeW3C.Focus();
				return false;
			}
			return true;
		}

		private bool ValidateSyslogPage()
		{
			if (profilesTreeSyslog.Enabled && profilesTreeSyslog.Nodes.Count > 0 && profilesTreeSyslog.ProfilesList.Count == 0)
			{
				tabProperties.SelectedTab = tabPageSyslog;
                MsgBox.Show(Computers.Properties.Resources.SelectProfiles, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				profilesTreeSyslog.Focus();
				return false;
			}
			return true;
		}

		/// <summary>
		/// The password is required only while decryption is enabled and ticked. The placeholder
		/// counts as valid, meaning the stored password is kept; an empty box after trimming fails.
		/// </summary>
		private bool ValidateSNMPTrapsPage()
		{
			if (this.chkDecryptSnmpMessages.Enabled && this.chkDecryptSnmpMessages.Checked)
			{
                this.edSnmpPassword.Text = this.edSnmpPassword.Text.Trim();
                if ((this.edSnmpPassword.Text != Computers.Properties.Resources.DummyPassword)
                     && (this.edSnmpPassword.Text.Length < 1))
                {
                    tabProperties.SelectedTab = tabPageSNMPTraps;
                    MsgBox.Show(Computers.Properties.Resources.SnmpDecryptPasswordInvalid, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.edSnmpPassword.Focus();
                    return false;
                }
			}

            if (this.profilesTreeSNMPTraps.Enabled && 
                this.profilesTreeSNMPTraps.Nodes.Count > 0 && 
                this.profilesTreeSNMPTraps.ProfilesList.Count == 0)
            {
                tabProperties.SelectedTab = tabPageSNMPTraps;
                MsgBox.Show(Computers.Properties.Resources.SelectProfiles, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                profilesTreeSNMPTraps.Focus();
                return false;
            }
			return true;
		}

        /// <summary>
        /// With the audit enabled and not inherited, at least one check must be ticked.
        /// </summary>
        private bool ValidateESMAudit()
        {
            if (!this.chkInheritESMAudit.Checked && this.chkBoxESMAudit.Checked)
            {
                int nrChecks = GetSelectedChecks().Count;
                if (nrChecks == 0)
                {
                    tabProperties.SelectedTab = tabPageESMAudit;
                    MsgBox.Show(Computers.Properties.Resources.NoChecks, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    lvChecks.Focus();
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Returns the ticked items' names in list order; SaveESMAudit stores this list as
        /// ComputerInfo.Checks.
        /// </summary>
        private List<string> GetSelectedChecks()
        {
            List<string> selectedChecks = new List<string>();
            foreach (ListViewItem item in this.lvChecks.Items)
            {
                if (item.Checked)
                {
                    selectedChecks.Add(item.Text);
                }
            }
            return selectedChecks;
        }

        /// <summary>
        /// Derives every enabled and visible state from the current checkbox, radio button and list
        /// values, so it can be called after any change in any order.
        /// </summary>
        private void UpdateDialog()
		{
            this.lblLogonTopDescr.Enabled = !this.chkInheritCredentials.Checked;
            this.chkLogonCredentials.Enabled = !this.chkInheritCredentials.Checked;
            // The name and password fields need both the logon box ticked and that box enabled,
            // which in turn requires credentials not to be inherited.
            this.lblLogonUserName.Enabled = this.chkLogonCredentials.Checked && this.chkLogonCredentials.Enabled;
            this.edLogonUserName.Enabled = (this.chkLogonCredentials.Checked && this.chkLogonCredentials.Enabled);
            this.lblLogonPassword.Enabled = this.chkLogonCredentials.Checked && this.chkLogonCredentials.Enabled;
            this.edLogonPassword.Enabled = (this.chkLogonCredentials.Checked && this.chkLogonCredentials.Enabled);

            // With no event logs listed, the post-processing options stay disabled even when
            // settings are not inherited.
            bool bLogFilesAvailable = lvEventLogs.Items.Count > 0;
            this.lblSelectLogs.Enabled = !this.chkInheritEventLogs.Checked;
            this.lvEventLogs.Enabled = !this.chkInheritEventLogs.Checked;
            this.rbArchiveAllWin.Enabled = this.chkInheritEventLogs.Checked ? false : bLogFilesAvailable;
            this.rbProcessWin.Enabled = this.chkInheritEventLogs.Checked ? false : bLogFilesAvailable;
            this.chkDeleteWin.Enabled = this.chkInheritEventLogs.Checked ? false : bLogFilesAvailable;
            // The profile tree is usable only when rules are processed rather than everything
            // archived.
            this.profilesTreeWin.Enabled = !this.chkInheritEventLogs.Checked && bLogFilesAvailable
                                                && this.rbProcessWin.Checked;
            // Remove needs a selection, which is why the Shown handler clears the selection made
            // during loading.
            this.btnRemoveEvtLog.Enabled = !this.chkInheritEventLogs.Checked && 
                                                    this.lvEventLogs.SelectedItems.Count > 0;
            this.btnAddEvtLog.Enabled = !this.chkInheritEventLogs.Checked;
            this.lblWinPostProcessing.Enabled = this.chkInheritEventLogs.Checked ? false : bLogFilesAvailable;
            this.lblWindowsVistaSettings.Enabled = this.chkInheritEventLogs.Checked ? false : bLogFilesAvailable;
            this.chkWriteExtTags.Enabled = this.chkInheritEventLogs.Checked ? false : bLogFilesAvailable;
            
            bool bW3CFilesAvailable = lvFolders.Items.Count > 0; ;
            this.lblSelectW3CFolders.Enabled = !this.chkInheritW3CLogs.Checked;
            this.lvFolders.Enabled = !this.chkInheritW3CLogs.Checked;
            this.btnAdd.Enabled = !this.chkInheritW3CLogs.Checked;
            this.chkDeleteW3C.Enabled = !this.chkInheritW3CLogs.Checked;
            this.chkProcessSubDirs.Enabled = !this.chkInheritW3CLogs.Checked;
            this.rbArchiveW3C.Enabled = this.chkInheritW3CLogs.Checked ? false : bW3CFilesAvailable;
            this.rbProcessW3C.Enabled = this.chkInheritW3CLogs.Checked ? false : bW3CFilesAvailable;
            // These later assignments replace the two above, so deleting and sub-folder processing
            // also need at least one folder listed.
            this.chkDeleteW3C.Enabled = this.chkInheritW3CLogs.Checked ? false : bW3CFilesAvailable;
            this.chkProcessSubDirs.Enabled = this.chkInheritW3CLogs.Checked ? false : bW3CFilesAvailable;
            this.profilesTreeW3C.Enabled = !this.chkInheritW3CLogs.Checked && bW3CFilesAvailable
                                                && this.rbProcessW3C.Checked;
            this.btnRemove.Enabled = !this.chkInheritW3CLogs.Checked && bW3CFilesAvailable &&
                                                    this.lvFolders.SelectedItems.Count > 0;
            this.lblW3CPostProcessing.Enabled = this.chkInheritW3CLogs.Checked ? false : bW3CFilesAvailable;
            this.w3cParsingSchema.Enabled = this.chkInheritW3CLogs.Checked ? false : bW3CFilesAvailable;

            // For syslog, the enable box plays the part the list contents play on the log pages:
            // with it off, only the inherit and enable controls stay active.
            bool bLogSyslog = this.chkEnableSyslog.Checked;
            this.lblSyslogEnable.Enabled = !this.chkInheritSyslog.Checked;
            this.chkEnableSyslog.Enabled = !this.chkInheritSyslog.Checked;
            this.rbArchiveSyslog.Enabled = this.chkInheritSyslog.Checked ? false : bLogSyslog;
            this.syslogParsingSchema.Enabled = this.chkInheritSyslog.Checked ? false : bLogSyslog;
            this.rbProcessSyslog.Enabled = this.chkInheritSyslog.Checked ? false : bLogSyslog;
            this.profilesTreeSyslog.Enabled = !this.chkInheritSyslog.Checked
                                                   && bLogSyslog
                                                   && this.rbProcessSyslog.Checked;
            this.btnAdvanced.Enabled = this.chkInheritSyslog.Checked ? false : bLogSyslog;
            this.lblSyslogPostProcessing.Enabled = this.chkInheritSyslog.Checked ? false : bLogSyslog;
            
            bool bLogSNMP = this.chkEnableSNMPTraps.Checked;
            this.lblSNMPTrapsEnable.Enabled = !this.chkInheritSNMPTraps.Checked;
            this.chkEnableSNMPTraps.Enabled = !this.chkInheritSNMPTraps.Checked;
            // The SNMP password needs decryption ticked in addition to traps being enabled and not
            // inherited.
            this.chkDecryptSnmpMessages.Enabled = this.chkInheritSNMPTraps.Checked ? false : bLogSNMP;
            this.lblSnmpPassword.Enabled = !this.chkInheritSNMPTraps.Checked && bLogSNMP && this.chkDecryptSnmpMessages.Checked;
            this.edSnmpPassword.Enabled = !this.chkInheritSNMPTraps.Checked && bLogSNMP && this.chkDecryptSnmpMessages.Checked;
            this.rbArchiveSNMPTraps.Enabled = this.chkInheritSNMPTraps.Checked ? false : bLogSNMP;
            this.rbProcessSNMPTraps.Enabled = this.chkInheritSNMPTraps.Checked ? false : bLogSNMP;
            this.profilesTreeSNMPTraps.Enabled = !this.chkInheritSNMPTraps.Checked && bLogSNMP && this.rbProcessSNMPTraps.Checked;
            this.lblSNMPTrapsPostProcessing.Enabled = this.chkInheritSNMPTraps.Checked ? false : bLogSNMP;

            // The check list and threshold controls need the audit both not inherited and enabled;
            // the threshold value and unit also need the threshold box ticked.
            this.chkBoxESMAudit.Enabled = !this.chkInheritESMAudit.Checked;
            this.lblAuditListInfo.Enabled = !this.chkInheritESMAudit.Checked && this.chkBoxESMAudit.Enabled && this.chkBoxESMAudit.Checked;
            this.lvChecks.Enabled = !this.chkInheritESMAudit.Checked && this.chkBoxESMAudit.Enabled && this.chkBoxESMAudit.Checked;
            // The description box shows only when a check is selected.
            this.textBoxDescription.Visible = !this.chkInheritESMAudit.Checked && this.chkBoxESMAudit.Checked && this.lvChecks.SelectedIndices.Count > 0;

            this.chkAuditThresholdEnabled.Enabled = !this.chkInheritESMAudit.Checked & this.chkBoxESMAudit.Checked;
            this.numericUpDownAuditThreshold.Enabled = !this.chkInheritESMAudit.Checked && this.chkBoxESMAudit.Checked && chkAuditThresholdEnabled.Checked;
            this.cbBoxAuditThreshold.Enabled = !this.chkInheritESMAudit.Checked && this.chkBoxESMAudit.Checked && chkAuditThresholdEnabled.Checked;

		}

		/// <summary>
		/// Edits the subscription setting directly on ComputerInfo when the dialog is accepted, not
		/// during SaveData, so it applies whatever the main dialog's outcome.
		/// </summary>
		private void WindowsVistaSettings()
		{
			DWinVistaSettings dlg = new DWinVistaSettings();
			dlg.RetrieveBySubscription = ComputerInfo.WindowsVistaSubscription;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				ComputerInfo.WindowsVistaSubscription = dlg.RetrieveBySubscription;
			}
		}

		/// <summary>
		/// Returns false only when the local OS major version is below 6 and the remote machine
		/// reports 6. A local major version of exactly 6 returns true without contacting the remote
		/// machine. For example, local 5 with remote 6 gives false; local 5 with remote -1 gives
		/// true; local 10 with remote 6 gives true.
		/// </summary>
		private bool CheckOSComputer()
		{
            bool result = false;
			int localMajorVersion = Environment.OSVersion.Version.Major;
			if (localMajorVersion == 6)
			{
				result = true;
			}
			else if (chkInheritCredentials.Checked)
			{
                // With inherited credentials, the computer's group supplies the user name and
                // password for the remote query.
                ComputersSettings.ComputersManager manager = new ComputersSettings.ComputersManager();
                ComputersSettings.ComputerGroupInfo group = manager.GetGroup(ComputerInfo.GroupId);
				if (!String.IsNullOrEmpty(group.UserName))
				{
					int remoteMajorVersion = GetOSHelper.GetOsVersion(ComputerInfo.Name, group.UserName, group.Password);
					if (localMajorVersion < 6 && remoteMajorVersion == 6)
					{
						result = false;
					}
					else
					{
						result = true;
					}
				}
				else
				{
					int remoteMajorVersion = GetOSHelper.GetOsVersion(ComputerInfo.Name, null, null);
					// Without group credentials, an anonymous query returning -1 is retried with
					// the auto-discovery account.
					if (remoteMajorVersion == -1)
					{
						remoteMajorVersion = GetOSHelper.GetOsVersion(ComputerInfo.Name,
							Authentication.AuthenticationSettings.AutoDiscoveryUser,
							Authentication.AuthenticationSettings.AutoDiscoveryPass);
					}
					if (localMajorVersion < 6 && remoteMajorVersion == 6)
					{
						result = false;
					}
					else
					{
						result = true;
					}
				}
			}
			else if (chkLogonCredentials.Checked)
			{
				int remoteMajorVersion = -1;
				// Until the password box is edited it holds only the placeholder, so the stored
				// password is sent instead.
				if (ComputerInfo != null && !IsPasswordChange)
				{
					 remoteMajorVersion = GetOSHelper.GetOsVersion(ComputerInfo.Name, edLogonUserName.Text, ComputerInfo.Password);
				}
				else
				{
					remoteMajorVersion = GetOSHelper.GetOsVersion(ComputerInfo.Name, edLogonUserName.Text, edLogonPassword.Text);
				}
				if (localMajorVersion < 6 && remoteMajorVersion == 6)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else
			{
				// Without any credentials there is nothing to query, so the check passes.
				return true;
			}
			return result;
		}

		/// <summary>
		/// Shared handler for most checkboxes, radio buttons, text boxes and combos.
		/// </summary>
		private void OnChange(object sender, EventArgs e)
		{
			UpdateDialog();
			IsDirty = true;
		}

		/// <summary>
		/// Ticking a profile tree node counts as a change like any other control edit.
		/// </summary>
		private void profilesTree_AfterCheck(object sender, TreeViewEventArgs e)
		{
			OnChange(sender, null);
		}
	
		private void lvFolders_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateDialog();
		}

		private void lvFolders_DoubleClick(object sender, EventArgs e)
		{
			if (lvFolders.SelectedItems.Count == 1)
			{
				ListViewItem item = lvFolders.SelectedItems[0];
				DlgBrowseW3Folder dlg = new DlgBrowseW3Folder();
				dlg.edFolder.Text = Path.GetDirectoryName(item.Text);
				dlg.edFile.Text = Path.GetFileName(item.Text);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					string path = dlg.edFolder.Text;
					if (!path.EndsWith("\\"))
					{
						path += "\\";
					}
					path += dlg.edFile.Text;
					item.Text = path;
					OnChange(sender, null);
				}
			}
		}

		/// <summary>
		/// Builds the path from the dialog's folder and file name with one backslash between them,
		/// for example "C:\Logs" and "ex*.log" give "C:\Logs\ex*.log" with key "c:\logs\ex*.log".
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			DlgBrowseW3Folder dlg = new DlgBrowseW3Folder();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				string path = dlg.edFolder.Text;
				if (!path.EndsWith("\\"))
				{
					path += "\\";
				}
				path += dlg.edFile.Text;
				// The lookup uses the lower-cased key, so a path differing only in case selects
				// the existing entry instead of adding a second one.
				ListViewItem[] foundItems = lvFolders.Items.Find(path.ToLowerInvariant(), false);
				lvFolders.SelectedItems.Clear();
				if (foundItems.Length == 0)
				{
					ListViewItem newItem = lvFolders.Items.Add(path.ToLowerInvariant(), path, 0);
					newItem.ToolTipText = newItem.Text;
					newItem.Selected = true;
					newItem.EnsureVisible();
					OnChange(sender, null);
				}
				else
				{
					foundItems[0].Selected = true;
					foundItems[0].EnsureVisible();
				}
			}
		}

		/// <summary>
		/// Removes every selected folder and then marks the page changed once.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (lvFolders.SelectedIndices.Count > 0)
			{
				foreach (ListViewItem item in lvFolders.SelectedItems)
				{
					lvFolders.Items.Remove(item);
				}
				OnChange(sender, null);
			}
		}

		/// <summary>
		/// The Delete key removes the selected logs, like the remove button.
		/// </summary>
		private void lvEventLogs_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				btnRemoveEvtLog_Click(sender, null);
			}
		}

		private void lvEventLogs_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateDialog();
		}

		/// <summary>
		/// Gives the selection dialog the current logs and virtual-log flag and takes both back
		/// only on OK.
		/// </summary>
		private void btnAddEvtLog_Click(object sender, EventArgs e)
		{
			DSelectEvtLog dlg = new DSelectEvtLog();
			dlg.SelectedLogs = SelectedEvtLogs;
			dlg.VirtualLog = isVirtualLogChecked;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				isVirtualLogChecked = dlg.VirtualLog;
				SelectedEvtLogs = dlg.SelectedLogs;
                IsDirty = true;
                UpdateDialog();
			}
			// Copied even when the dialog was cancelled.
			CustomLogAdded = dlg.CustomLogAdded;
		}

		/// <summary>
		/// Removing the virtual-log entry also clears isVirtualLogChecked, which SaveEvtLogPage
		/// writes to ComputerInfo.ChecksEnabled.
		/// </summary>
		private void btnRemoveEvtLog_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in lvEventLogs.SelectedItems)
			{
				if (item.Tag is Guid)
				{
					Guid tag = (Guid)item.Tag;
					if (tag == virtualLogsId)
					{
						isVirtualLogChecked = false;
					}
				}
			}
			// Removes from the last selected item backwards, because each removal shrinks the
			// selected-items collection and would shift the indices still to be visited.
			for (int i = lvEventLogs.SelectedItems.Count - 1; i >= 0; i--)
			{
				lvEventLogs.Items.Remove(lvEventLogs.SelectedItems[i]);
                IsDirty = true;
			}
			UpdateDialog();
		}

		/// <summary>
		/// Edits the single selected folder in the browse dialog, splitting its path into folder
		/// and file name and joining them back the same way as btnAdd_Click.
		/// </summary>
		private void lvFolders_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (lvFolders.SelectedItems.Count == 1)
			{
				ListViewItem item = lvFolders.SelectedItems[0];
				DlgBrowseW3Folder dlg = new DlgBrowseW3Folder();
				dlg.edFolder.Text = Path.GetDirectoryName(item.Text);
				dlg.edFile.Text = Path.GetFileName(item.Text);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					string path = dlg.edFolder.Text;
					if (!path.EndsWith("\\"))
					{
						path += "\\";
					}
					path += dlg.edFile.Text;
					item.Text = path;
					OnChange(sender, null);
				}
			}
		}

		/// <summary>
		/// Reuses the double-click handler, which does not read its mouse arguments, so passing
		/// null is accepted.
		/// </summary>
		private void editToolStripMenuItem_Click(object sender, EventArgs e)
		{
			lvFolders_MouseDoubleClick(sender, null);
		}

		/// <summary>
		/// Edit and remove are offered only when a folder is selected.
		/// </summary>
		private void contextMenuStripW3C_Opening(object sender, CancelEventArgs e)
		{
			editToolStripMenuItem.Enabled = lvFolders.SelectedIndices.Count > 0;
			removeToolStripMenuItem.Enabled = lvFolders.SelectedIndices.Count > 0;
		}

		/// <summary>
		/// Both license links of the disabled-feature notices open the same extra-info page.
		/// </summary>
		private void featureDisabledW3C_UpdateLicenseLinkClicked(object sender, EventArgs e)
		{
			ComputersPage.OpenExtraInfoHtml("UpdateLicense");
		}

		private void featureDisabledW3C_MoreDetailsLinkClicked(object sender, EventArgs e)
		{
			ComputersPage.OpenExtraInfoHtml("ComputersW3CLink");
		}

		private void featureDisabledSyslog_UpdateLicenseLinkClicked(object sender, EventArgs e)
		{
			ComputersPage.OpenExtraInfoHtml("UpdateLicense");
		}

		private void featureDisabledSyslog_MoreDetailsLinkClicked(object sender, EventArgs e)
		{
			ComputersPage.OpenExtraInfoHtml("ComputersSyslogLink");
		}

		/// <summary>
		/// Clears selections made while loading so that UpdateDialog leaves the remove buttons
		/// disabled on first display.
		/// </summary>
		private void DComputerProperties_Shown(object sender, EventArgs e)
		{
			lvEventLogs.SelectedIndices.Clear();
			lvFolders.SelectedIndices.Clear();
			UpdateDialog();
		}

		/// <summary>
		/// The page is marked dirty before the dialog opens, so it is dirty even when the dialog is
		/// cancelled.
		/// </summary>
		private void lblWindowsVistaSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OnChange(null, null);
			WindowsVistaSettings();
		}

		/// <summary>
		/// Runs on a worker thread; the result is boxed as a bool and read back in the completion
		/// handler.
		/// </summary>
		private void backgroundWorkerCheckOS_DoWork(object sender, DoWorkEventArgs e)
		{
			e.Result = CheckOSComputer();
		}

		/// <summary>
		/// Raised on the UI thread; a cancelled probe counts as an invalid OS version.
		/// </summary>
		private void backgroundWorkerCheckOS_RunWorkerCompleted(object sender,
			RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				isOSVersionValid = false;
			}
			else
			{
				isOSVersionValid = (bool) e.Result;
			}
			this.UseWaitCursor = false;
			this.Enabled = true;
		}

		/// <summary>
		/// Any text change, including the placeholder written during loading, sets
		/// IsPasswordChange; Load resets it afterwards.
		/// </summary>
		private void edLogonPassword_TextChanged(object sender, EventArgs e)
		{
			IsDirty = true;
			UpdateDialog();
			IsPasswordChange = true;
		}

		/// <summary>
		/// The advanced dialog edits the decoding flag and code page fields; nothing changes on
		/// cancel.
		/// </summary>
		private void btnAdvanced_Click(object sender, EventArgs e)
		{
			Dialogs.DEditMBCS dlg = new Dialogs.DEditMBCS();
            dlg.IsDecodeEnable = this.isDecodeChecked;
            dlg.CodePage = this.codePage;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
                isDecodeChecked = dlg.IsDecodeEnable;
                codePage = dlg.CodePage;

                IsDirty = true;
				UpdateDialog();
			}
		}

		/// <summary>
		/// The radio buttons and their labels are usable only when not inheriting. Ticking the box
		/// makes the radio buttons follow the profile and shows or hides the text-log, syslog and
		/// SNMP tabs to match; unticking leaves the tabs as they are.
		/// </summary>
		private void chkInheritEvSourceType_CheckedChanged(object sender, EventArgs e)
		{
			IsDirty = true;
			rbServer.Enabled = !chkInheritEvSourceType.Checked;
			rbWks.Enabled = !chkInheritEvSourceType.Checked;
			lblSvrLic.Enabled = !chkInheritEvSourceType.Checked;
			lblWksLic.Enabled = !chkInheritEvSourceType.Checked;
			if (chkInheritEvSourceType.Checked && !IsUnderServerProfile)
			{
				rbServer.Checked = IsUnderServerProfile;
				rbWks.Checked = !IsUnderServerProfile;
				// Each tab is removed only if present, so repeated calls do not fail.
				if(tabProperties.TabPages.Contains(this.tabPageFolders))
				{
					this.tabProperties.TabPages.Remove(this.tabPageFolders);
				}
				if (this.tabProperties.TabPages.Contains(this.tabPageSyslog))
				{
					this.tabProperties.TabPages.Remove(this.tabPageSyslog);
				}
				if (this.tabProperties.TabPages.Contains(this.tabPageSNMPTraps))
				{
					this.tabProperties.TabPages.Remove(this.tabPageSNMPTraps);
				}
			}
			else if (chkInheritEvSourceType.Checked && IsUnderServerProfile)
			{
				// TabPages.Add appends at the end, so tabs added back here may appear in a
				// different order than in the designer.
				rbServer.Checked = IsUnderServerProfile;
				rbWks.Checked = !IsUnderServerProfile;
				if (!tabProperties.TabPages.Contains(this.tabPageFolders))
				{
					tabProperties.TabPages.Add(this.tabPageFolders);
				}
				if (!this.tabProperties.TabPages.Contains(this.tabPageSyslog))
				{
					this.tabProperties.TabPages.Add(this.tabPageSyslog);
				}
				if (!this.tabProperties.TabPages.Contains(this.tabPageSNMPTraps))
				{
					this.tabProperties.TabPages.Add(this.tabPageSNMPTraps);
				}
			}
		}

		/// <summary>
		/// Shared by both radio buttons, so one switch runs it twice, once for the button being
		/// unchecked and once for the one being checked. Tabs change only when the type is not
		/// inherited.
		/// </summary>
		private void rbServer_CheckedChanged(object sender, EventArgs e)
		{
			IsDirty = true;
			if (rbWks.Checked && !chkInheritEvSourceType.Checked)
			{
				if (tabProperties.TabPages.Contains(this.tabPageFolders))
				{
					this.tabProperties.TabPages.Remove(this.tabPageFolders);
				}
				if (this.tabProperties.TabPages.Contains(this.tabPageSyslog))
				{
					this.tabProperties.TabPages.Remove(this.tabPageSyslog);
				}
				if (this.tabProperties.TabPages.Contains(this.tabPageSNMPTraps))
				{
					this.tabProperties.TabPages.Remove(this.tabPageSNMPTraps);
				}
			}
			else if (rbServer.Checked && !chkInheritEvSourceType.Checked)
			{
				if (!tabProperties.TabPages.Contains(this.tabPageFolders))
				{
					tabProperties.TabPages.Add(this.tabPageFolders);
				}
				if (!this.tabProperties.TabPages.Contains(this.tabPageSyslog))
				{
					this.tabProperties.TabPages.Add(this.tabPageSyslog);
				}
				if (!this.tabProperties.TabPages.Contains(this.tabPageSNMPTraps))
				{
					this.tabProperties.TabPages.Add(this.tabPageSNMPTraps);
				}
			}
		}

		private void chkBoxW3CArchiveEvents_CheckedChanged(object sender, EventArgs e)
		{
			IsDirty = true;
		}

		private void chkBoxSyslogArchiveEvents_CheckedChanged(object sender, EventArgs e)
		{
			IsDirty = true;
		}

		private void chkBoxSNMPArchiveEvents_CheckedChanged(object sender, EventArgs e)
		{
			IsDirty = true;
		}


		/// <summary>
		/// Both audit checkboxes update the enabled states of the check list and threshold
		/// controls.
		/// </summary>
		private void chkInheritESMAudit_CheckedChanged(object sender, EventArgs e)
        {
            IsDirty = true;
            UpdateDialog();
		}

		private void chkBoxESMAudit_CheckedChanged(object sender, EventArgs e)
        {
            IsDirty = true;
            UpdateDialog();
        }

        /// <summary>
        /// Ticking a check only refreshes the states; the dirty flag is set by the mouse-down
        /// handler below.
        /// </summary>
        private void lvChecks_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            UpdateDialog();
        }

        /// <summary>
        /// Any mouse press on the check list marks the page dirty, even one that changes nothing.
        /// </summary>
        private void lvChecks_MouseDown(object sender, MouseEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Loads the selected check's file to show its description; with no selection, the box
        /// keeps its old text and UpdateDialog hides it.
        /// </summary>
        private void lvChecks_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvChecks.SelectedIndices.Count > 0)
            {
                this.textBoxDescription.Text = String.Format("Description: {0}",GetCheckDescription(this.lvChecks.Items[this.lvChecks.SelectedIndices[0]].Text));
            }
            UpdateDialog();
        }

        /// <summary>
        /// The menu opens only for a single selected check and ticks the item matching its stored
        /// result type; for any other type, such as -1, both items keep their previous ticks.
        /// </summary>
        private void contextMenuStripAudit_Opening(object sender, CancelEventArgs e)
        {
            if (lvChecks.SelectedIndices.Count != 1)
            {
                e.Cancel = true;
                return;
            }

            ListViewItem item = lvChecks.Items[lvChecks.SelectedIndices[0]];
            
            int resultType = (int) item.Tag;

            if (resultType == (int)selmcrmi.CheckResultConstants.CheckResultLogTypeLocal)
            {
                this.localAuditToolStripMenuItem.Checked = true;
                this.remoteMachineLogToolStripMenuItem.Checked = false;
            }

            if (resultType == (int)selmcrmi.CheckResultConstants.CheckResultLogTypeRemote)
            {
                this.localAuditToolStripMenuItem.Checked = false;
                this.remoteMachineLogToolStripMenuItem.Checked = true;
            }

        }

        /// <summary>
        /// Changes the selected check's result type to local in the list and records it in checks,
        /// creating the dictionary on first use; the file is written only by SaveChecks.
        /// </summary>
        private void localAuditToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lvChecks.SelectedIndices.Count == 1)
            {
                ListViewItem item = lvChecks.Items[lvChecks.SelectedIndices[0]];
                item.Tag = (int)selmcrmi.CheckResultConstants.CheckResultLogTypeLocal;
                item.SubItems[1].Text = "Local Machine Log";
                if (this.checks == null)
                {
                    this.checks = new Dictionary<string, int>();            
                }

                // A later change to the same check replaces the earlier entry, so only the last
                // choice is saved.
                if (this.checks.ContainsKey(item.SubItems[0].Text))
                {
                    this.checks[item.SubItems[0].Text] = (int)selmcrmi.CheckResultConstants.CheckResultLogTypeLocal;
                }
                else
                {
                    this.checks.Add(item.SubItems[0].Text, (int)selmcrmi.CheckResultConstants.CheckResultLogTypeLocal);
                }
                lvChecks.Refresh();
            }

        }

        private void remoteMachineLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lvChecks.SelectedIndices.Count == 1)
            {
                ListViewItem item = lvChecks.Items[lvChecks.SelectedIndices[0]];
                item.Tag = (int)selmcrmi.CheckResultConstants.CheckResultLogTypeRemote;
                item.SubItems[1].Text = "Remote Machine Log";
                if (this.checks == null)
                {
                    this.checks = new Dictionary<string, int>();            
                }

                if (this.checks.ContainsKey(item.SubItems[0].Text))
                {
                    this.checks[item.SubItems[0].Text] = (int)selmcrmi.CheckResultConstants.CheckResultLogTypeRemote;
                }
                else
                {
                    this.checks.Add(item.SubItems[0].Text, (int)selmcrmi.CheckResultConstants.CheckResultLogTypeRemote);
                }
                lvChecks.Refresh();
            }

        }

        private void lnklabelHelpAudit_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LoadHelpTopics();
            LaunchHelp(this.helpTopicGeneral);
        }

        /// <summary>
        /// A topic id that parses as an int opens that topic number; any other text, including an
        /// empty one, is passed to Help.ShowHelp as a keyword.
        /// </summary>
        private void LaunchHelp(string topicId)
        {
            bool validTopicID = true;

            try
            {
                Convert.ToInt32(topicId);
            }
            catch
            {
                validTopicID = false;
            }

            if (validTopicID)
            {
                Help.ShowHelp(this, helpFile, HelpNavigator.TopicId, topicId);
            }
            else
            {
                Help.ShowHelp(this, helpFile, topicId);
            }
        }

        /// <summary>
        /// Reads the help file name and the audit topic id from toolcfg_helpTopics.xml in the data
        /// folder; on any failure the error is logged and the previous values stay.
        /// </summary>
        private void LoadHelpTopics()
        {

            selmcrmi.GlobalConfig globalConfig = new GlobalConfig();
            string file = globalConfig.DataFolder + "\\toolcfg_helpTopics.xml";

            XmlDocument helpTopics = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched while
            // loading.
            helpTopics.XmlResolver = null;

            try
            {
                helpTopics.Load(file);

                this.helpFile = globalConfig.HomeFolder + GetHelpTopicValue(helpTopics,"HelpFile");

                this.helpTopicGeneral= GetHelpTopicValue(helpTopics,"ComputersAuditTopicId");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Looks up a direct child of the HelpTopics root by name and returns an empty string when
        /// it is absent.
        /// </summary>
        private string GetHelpTopicValue(XmlDocument xmlDoc, string name)
        {
            XmlNode node = xmlDoc.SelectSingleNode("/HelpTopics/" + name);
            if (node != null) return node.InnerText;
            return "";
        }

        /// <summary>
        /// Opens the bundled template document with the shell's default handler for its file type.
        /// </summary>
        private void llTelMeMoreTxt_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(selmcrmi.Config.DataFolder + "\\Templates\\Text Log Parse Schemas.mht");
        }

        private void llTellMeMoreSys_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(selmcrmi.Config.DataFolder + "\\Templates\\Syslog Parsing Schemas.mht");
        }


	}
}
