/*
 * Collects machine names from typing, a text file or a selection dialog into the computers list.
 * Each list change also updates dictionaryComputers (exact name to row index) and
 * lvComputers.VirtualListSize, so the virtual ListView always matches the list. Pressing Next runs
 * the empty-list check and then the licence check. That check sets sqlServers and noServNeed,
 * which SaveData reads later on backgroundWorkerComputers when it decides how each new machine is
 * typed. SaveData reports progress and returns the names it accepted. When the worker completes,
 * the handler writes the audit entries and closes the form with OK.
 */
namespace Computers {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
	using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using CommonUtils;
    using CommonUtils.Computers;
    using CommonUtils.Wizard;
    using Computers.Data;
    using Computers.Properties;
    using EventsManagerAudit;
    using General;
    using selmcrmi;
    using selmcrmi.Authentication;
    using selmcrmi.ComputersSettings;
    using selmcrmi.SQLServerAudit;

    /// <summary>
    /// Wizard page that collects machine names, checks them against the licence and saves the new
    /// ones to the group in GroupId on a background worker. When IsLimited is set, the list
    /// replaces the group's whole membership.
    /// </summary>
    public class NewComputerWizard : Form {
        /// <summary>
        /// Ordered names shown in the list view; a name's position here is its row index.
        /// </summary>
        private List<string> computers;
        /// <summary>
        /// Maps each exact name (case-sensitive) to its index in computers. It must be rebuilt
        /// whenever removals shift the indices.
        /// </summary>
        private Dictionary<string, int> dictionaryComputers;
        private Domains domains;
        private ComputersManager crmiComputersManager;
        private Guid groupId;
        private bool isReadOnly;
        private bool isLimited;
        /// <summary>
        /// Row index of the first machine that reports major version 6, or -1; set when
        /// backgroundWorkerCheckOS completes.
        /// </summary>
        private int indexOSWrongRow;
        /// <summary>
        /// The group's members as read by LoadComputersFromCrmi, which runs only in limited mode.
        /// The licence count and ComputerFromCrmi read it.
        /// </summary>
        private List<ComputerInfo> oldComputers;
        /// <summary>
        /// Listed machines that have SQL Server audit settings. ValidateComputersLicense rebuilds
        /// it, and SaveData uses it to force those machines to be servers.
        /// </summary>
        private List<string> sqlServers;
        /// <summary>
        /// Number of new machines that SaveData still has to save as servers to absorb workstation
        /// overflow; SaveData counts it down.
        /// </summary>
        private int noServNeed;
        /// <summary>
        /// Number of rows that LoadComputersFromCrmi filled from the group.
        /// </summary>
        private int computerNoFromCrmi;
        private List<System.Guid> computersIds;
        /// <summary>
        /// Name that FindComputerPredicate compares against; set it before calling FindIndex.
        /// </summary>
        private string computerToFind;
        /// <summary>
        /// Set when page validation fails, and consumed by the next FormClosing call.
        /// </summary>
        private bool validationError;
        private IContainer components;
        private Wizard wizard;
        private WizardPage wizardPageComputers;
        private Header headerSelectComputers;
        private Panel panelComputers;
        private ListView lvComputers;
        private ColumnHeader columnHeader1;
        private Button btnImport;
        private Button btnSelect;
        private Button btnRemove;
        private Button btnAdd;
        private TextBox edComputer;
        private Label lblAddComputers;
        private ImageList imageListStates;
        private OpenFileDialog openFileDialog;
        private BackgroundWorker backgroundWorkerComputers;
        private ImageList imageList;
        private BackgroundWorker backgroundWorkerCheckOS;
        private GroupBox groupBox3;
        private Label label1;
        private PictureBox pictureBox3;
        private Label lblInfo;
        private Panel pnlWarnSources;
        private PictureBox pictWarning;
        private Label lblErrorComputer;
        private LinkLabel lnklabelTellMeMore;
        private Label lblLine;
		
		/// <summary>
		/// Target passed to Process.Start when the "tell me more" link is clicked.
		/// </summary>
		public string LinkAddEventSources
		{
			get { return linkAddEventSources; }
			set { linkAddEventSources = value; }
		}

        /// <summary>
        /// Read when the page loads, during the licence count and in SaveData. Set it before the
        /// form is shown.
        /// </summary>
        public bool IsLimited {
            get { return isLimited; }
            set { isLimited = value; }
        }
        private string linkAddEventSources = "";
        /// <summary>
        /// InitializeComponent has to run first, because RebuidComputersAutoComplete fills
        /// edComputer's custom autocomplete source.
        /// </summary>
        public NewComputerWizard() {
            this.InitializeComponent();
            this.computers = new List<string>();
            this.dictionaryComputers = new Dictionary<string, int>();
            selmcrmi.GlobalConfig globalConfig = new selmcrmi.GlobalConfig();
            // Known domains and machines come from this file and feed the name autocomplete.
            string path = globalConfig.DataFolder + "\\toolcfg_computers.xml";
            this.domains = Domains.LoadFromFile(path);
            this.RebuidComputersAutoComplete();
        }

        private void NewComputerWizard_Load(object sender, EventArgs e) {
            // Enter presses Next until edComputer gains focus; edComputer_Enter and
            // edComputer_Leave swap this.
            this.AcceptButton = wizard.btnNext;
            this.CancelButton = wizard.btnCancel;
            this.ActiveControl = edComputer;
            wizard.NextEnabled = true;
            // The wizard has a single page, so there is nothing to go back to.
            wizard.BackEnabled = false;
            wizard.CancelEnabled = true;

            // The manager may be injected by the caller through CrmiComputersManager. A new one is
            // made only when none was given.
            if (crmiComputersManager == null) {
                crmiComputersManager = new ComputersManager();
            }

            // GetGroup can return null here; the branch below handles that case.
            ComputerGroupInfo groupInfo = crmiComputersManager.GetGroup(groupId);
            if (groupInfo == null) {
                // A group that cannot be found is shown as the default group.
                lblInfo.Text = string.Format(Resources.InfoGroupMessage, "Default group");
            } else {
                lblInfo.Text = string.Format(Resources.InfoGroupMessage, groupInfo.Name);
            }
            // The warning panel and its divider start hidden; ShowWarning toggles them once the
            // list changes.
            lblLine.Visible = false;
            pnlWarnSources.Visible = false;
            groupBox3.Visible = true;
            
        
            EnableComputersPage(true);
            LoadComputersPage();
        }

        // page Computers
        private void LoadComputersPage() {
            // The list, the map and the virtual size are reset together so that they stay in step.
            this.computers.Clear();
            this.dictionaryComputers.Clear();
            this.lvComputers.VirtualListSize = 0;
            this.edComputer.Clear();
            this.Text = Resources.WizardTitle;
            // With the box now empty, Add is disabled, and Remove is disabled unless a row is
            // selected.
            this.UpdateComputersPage();
            // In a limited group the list starts with the machines the group already has.
            if (IsLimited) {
                LoadComputersFromCrmi();
            }
        }

        /// <summary>
        /// Fills the list with the group's current members. The indexer assignment means that if
        /// the group has two members with the same name, the later row index wins instead of an
        /// exception being thrown.
        /// </summary>
        private void LoadComputersFromCrmi() {
            if (crmiComputersManager == null) {
                crmiComputersManager = new ComputersManager();
            }
            // Kept on the form, because the licence count subtracts these members and SaveData
            // reuses their records through ComputerFromCrmi.
            this.oldComputers = crmiComputersManager.GetComputers(this.groupId);
            this.computers.Clear();
            foreach (ComputerInfo computerInfo in oldComputers) {
                this.computers.Add(computerInfo.Name);
                this.dictionaryComputers[computerInfo.Name] = this.computers.Count - 1;
            }
            // Records how many listed machines came from the group.
            this.computerNoFromCrmi = this.computers.Count;
            this.lvComputers.VirtualListSize = this.computers.Count;
        }

        private bool ValidateComputersPage() {
            if (crmiComputersManager == null) {
                crmiComputersManager = new ComputersManager();
            }

            ComputerGroupInfo group = crmiComputersManager.GetGroup(this.GroupId);

            // In virtual mode Items.Count follows VirtualListSize, which every handler keeps equal
            // to computers.Count.
            if (this.lvComputers.Items.Count == 0) {
                MsgBox.Show(Resources.ComputersListEmpty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.edComputer.Focus();
                return false;
            }
            // The licence check shows its own messages and may ask the user to confirm. It also
            // sets sqlServers and noServNeed for SaveData.
            if (!this.ValidateComputersLicense())
                return false;
           
            return true;
        }

        /// <summary>
        /// Returns the index of the first row whose machine reports major version 6 while this
        /// console runs below 6, or -1. A local major version of 6 returns -1 at once, without
        /// querying any machine.
        /// </summary>
        private int CheckWinVersion() {
            int localMajorVersion = Environment.OSVersion.Version.Major;
            int remoteMajorVersion, wrongRowIndex = -1;
 
            if (crmiComputersManager == null) {
                crmiComputersManager = new ComputersManager();
            }

            ComputerGroupInfo group = crmiComputersManager.GetGroup(this.GroupId);
            
            // current computer runs Windows 6.x
			if (localMajorVersion == 6)
				return -1;

            // check others
            for (int i = 0; i < this.lvComputers.Items.Count; i++) {
                // The group's own account is used when set. Otherwise an anonymous query is tried
                // first, then the auto-discovery account if it returns -1.
                if (!string.IsNullOrEmpty(group.UserName))
                {
                    remoteMajorVersion = GetOSHelper.GetOsVersion(lvComputers.Items[i].Text, group.UserName, group.Password);
                }
                else
                {
                    remoteMajorVersion = GetOSHelper.GetOsVersion(lvComputers.Items[i].Text, null, null);
                    if (remoteMajorVersion == -1)
                    {
                        remoteMajorVersion = GetOSHelper.GetOsVersion(lvComputers.Items[i].Text, AuthenticationSettings.AutoDiscoveryUser, AuthenticationSettings.AutoDiscoveryPass);
                    }
                }

                // A -1 left over after every attempt is not 6, so a machine that did not answer is
                // never flagged; only the first match is kept.
                if (remoteMajorVersion == 6 && localMajorVersion < 6) { // is the other machine Vista 
                    wrongRowIndex = i;
                    break;
                }
            }
           
            return wrongRowIndex;
        }

        /// <summary>
        /// Remote machines are queried only when this console runs below major version 6. Otherwise
        /// the result is false without any network call.
        /// </summary>
        private bool CheckIfVistaOS(string computer) {
            // SaveData calls this for each candidate name and rejects the machine when it returns
            // true. Such machines join the list of names that were not added.
            bool isVista = false;
            int localMajorVersion = Environment.OSVersion.Version.Major;
            int remoteMajorVersion = -1;
            if (localMajorVersion < 6) {
                ComputerGroupInfo group = crmiComputersManager.GetGroup(this.GroupId);
                // A missing group falls through to the anonymous query and then to the
                // auto-discovery account.
                if (group != null && !string.IsNullOrEmpty(group.UserName))
                {
                    remoteMajorVersion = GetOSHelper.GetOsVersion(computer, group.UserName, group.Password);
                }
                else
                {
                    remoteMajorVersion = GetOSHelper.GetOsVersion(computer, null, null);
                    if (remoteMajorVersion == -1)
                    {
                        remoteMajorVersion = GetOSHelper.GetOsVersion(computer, AuthenticationSettings.AutoDiscoveryUser, AuthenticationSettings.AutoDiscoveryPass);
                    }
                }
                if (remoteMajorVersion == 6) {
                    isVista = true;
                }
            }
            return isVista;
        }

        /// <summary>
        /// Returns false after showing a warning when the licence would be exceeded, and true
        /// otherwise. The user may still have accepted using server licences for overflow
        /// workstations.
        /// </summary>
        private bool ValidateComputersLicense() {
            LANDETROLog.LogInfo("New computer wizard : Checking license >>");

            // Both values start fresh on each Next, so a repeated validation never carries the
            // previous overflow into SaveData.
            sqlServers = new List<string>();
            noServNeed = 0;

            selmcrmi.Licensing licensing = new selmcrmi.Licensing();
            LicenseValidator validator = new LicenseValidator(licensing.LicenseKey);

            if (crmiComputersManager == null) {
                crmiComputersManager = new ComputersManager();
            }

            ComputerGroupInfo group = crmiComputersManager.GetGroup(this.GroupId);

            int newComp = 0;

            // HasSqlServerSettings reloads the settings for each name, so n listed machines cause
            // n loads.
            foreach (string computer in this.computers) {
                if (HasSqlServerSettings(computer))
                    sqlServers.Add(computer);    
            }

            if (this.isLimited) {
                int sqlServerOldCount = 0;
                foreach (ComputerInfo ci in oldComputers) {
                    if (HasSqlServerSettings(ci.Name))
                        sqlServerOldCount++;
                }
                // In a limited group the list already holds the group's current machines, so they
                // are subtracted, and machines with SQL Server audit settings are left out of the
                // count. For example, 10 listed, 6 already in the group and 2 listed SQL servers
                // of which 1 is already in the group gives 10 - 6 - 2 + 1 = 3 new machines.
                newComp = this.computers.Count - crmiComputersManager.GetComputers(this.GroupId).Count - sqlServers.Count + sqlServerOldCount;
            } else {
                // Without a limited group, every listed machine is new apart from SQL servers; for
                // example, 10 listed with 2 SQL servers gives 8.
                newComp = this.computers.Count - sqlServers.Count;
            }
            // In a server group, every new machine uses a server licence. With 20 allowed, 15 used
            // and 6 new, 21 exceeds 20 by 1 and is refused.
            if (group.IsServer) {
                LANDETROLog.LogInfo("Parent group is server");
                int allowedServers = validator.ServersAllowed;
                if ((newComp + ComputerTypes.ServersCount) > allowedServers) {
                    LANDETROLog.LogInfo("Server license is exceed by {0}", (newComp + ComputerTypes.ServersCount - allowedServers).ToString());
                    MsgBox.Show(String.Format(Resources.LicenseWizardSvrExceed, (newComp + ComputerTypes.ServersCount - allowedServers).ToString()), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            } else {
                int allowedSrv = validator.ServersAllowed;
                int allowedWks = validator.WorkstationsAllowed;
                // SQL servers are only reported here; they were already left out of newComp.
                if (sqlServers.Count > 0) {
                    MsgBox.Show(string.Format(Resources.LicenseWizardSql, sqlServers.Count.ToString()), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Workstations over their own limit may spill into the server licence. With 50
                // workstations allowed, 48 used and 5 new, 3 overflow; with 9 servers used and 10
                // allowed, 3 + 9 = 12 is refused with 2 over, but 3 + 6 = 9 would only ask.
                if ((newComp + ComputerTypes.WorkstationsCount) > allowedWks) {
                    int workstationsExceed = (newComp + ComputerTypes.WorkstationsCount - allowedWks);
                    if (workstationsExceed + ComputerTypes.ServersCount > allowedSrv) {
                        int serversExceed = workstationsExceed + ComputerTypes.ServersCount - allowedSrv;
                        LANDETROLog.LogInfo("Total machines license is exceed.");
                        MsgBox.Show(string.Format(Resources.LicenseTotalLimitExceed, allowedSrv.ToString(), allowedWks.ToString(), serversExceed.ToString()), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    } else {
                        DialogResult result = MsgBox.Show(String.Format(Resources.LicenseWizardWksExceed, workstationsExceed), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.No) {
                            LANDETROLog.LogInfo("Workstation license is exceed.");
                            return false;
                        }

                        // That many of the new machines are later saved as servers, so the
                        // workstation count stays within the licence.
                        this.noServNeed = workstationsExceed;
                    }
                }
            }
            // Reached when everything fits or when the user accepted the workstation overflow.
            return true;
        }

        /// <summary>
        /// Returns whether the SQL Server audit settings list this machine. It is used both for
        /// listed names and for the group's existing members.
        /// </summary>
        private bool HasSqlServerSettings(string compName) {
            bool hasSqlServerSettings = false;
            SQLServerAuditSettings settingsSQL = SQLServerAuditSettingsMgr.LoadSettings();
            // This matches a default instance by exact name or a named instance written as
            // "NAME\INSTANCE". The settings are reloaded on every call.
            if (settingsSQL.LookupServerByName(compName) != null || settingsSQL.LookupServerStartingWith(compName + "\\") != null) {
                hasSqlServerSettings = true;
            }

            return hasSqlServerSettings;
        }

        /// <summary>
        /// Counts configured SQL servers whose host is neither monitored nor in the list. For
        /// example, "SRV1\INST" is checked both as written and as host "SRV1".
        /// </summary>
        private int GetConfiguredSQLServersCount() {
            int sqlServers = 0;
            SQLServerAuditSettings settingsSQL = SQLServerAuditSettingsMgr.LoadSettings();
            string baseComputer = "";
            foreach (SQLGroupInfo groupInfo in settingsSQL.Groups) {
                foreach (SQLServerInfo sqlServerInfo in groupInfo.Servers) {
                    if (sqlServerInfo.Name.ToUpper(CultureInfo.InvariantCulture).Contains("\\")) {
                        baseComputer = sqlServerInfo.Name.Substring(0, sqlServerInfo.Name.IndexOf("\\"));
                    }
                    // A server counts only when neither its full name nor its host is a monitored
                    // machine, and neither is in the list.
                    if (this.crmiComputersManager.GetComputerByName(sqlServerInfo.Name) == null && this.crmiComputersManager.GetComputerByName(baseComputer) == null && !this.IsComputerInList(sqlServerInfo.Name) && !this.IsComputerInList(baseComputer))
                        sqlServers++;
                }
            }
            return sqlServers;
        }

        /// <summary>
        /// Linear, case-insensitive scan, so "pc01" matches "PC01". Unlike dictionaryComputers, it
        /// ignores case.
        /// </summary>
        private bool IsComputerInList(string name) {
            bool result = false;
            foreach (string item in this.computers) {
                if (string.Compare(name, item, true) == 0) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs on the worker thread and returns ", "-joined names of the machines it accepted.
        /// Rejected names are shown through Invoke before it returns.
        /// </summary>
        private string SaveData() {
            // Becomes false as soon as any name is rejected, which triggers the notice at the end.
            bool result = true;
            int count = 0;
            int badCount = 0;
            string badComputers = "";
            string configuredComputers = "";
            // Cleared first so that the ids describe only this save.
            ComputersIds.Clear();
            if (IsLimited) {
                // delete all computers from the limited group. Note that we already checked.
                List<ComputerInfo> tmpComputers = crmiComputersManager.GetComputers(this.groupId);
                foreach (ComputerInfo ci in tmpComputers) {
                    crmiComputersManager.DeleteComputer(ci.Id);
                }
            }

            List<ComputerInfo> listComputers = new List<ComputerInfo>();
            // Read after the limited-mode deletion, so the group's former members no longer count
            // as existing and can pass the check below.
            List<ComputerInfo> currentComputers = this.crmiComputersManager.GetAllComputers();

            // Names are keyed in lower case so the check is case-insensitive. Add throws if two
            // stored machines differ only by case.
            Dictionary<string, int> dictionaryCurrentComputers = new Dictionary<string, int>();
            foreach (ComputerInfo c in currentComputers) {
                dictionaryCurrentComputers.Add(c.Name.ToLower(CultureInfo.InvariantCulture), 0);
            }

            // Computers is the same list as this.computers, so its order is the order of the rows.
            foreach (string computer in this.Computers) {
                count++;
                // add only new computers and rebuild the list of added computers
                if (!dictionaryCurrentComputers.ContainsKey(computer.ToLower(CultureInfo.InvariantCulture)) && !CheckIfVistaOS(computer)) {
							ComputerInfo computerInfo = new ComputerInfo();
							computerInfo.Enabled = true;
							computerInfo.Name = computer;
						
							computerInfo.InheritCredentials = true;
							computerInfo.WindowsEventsInheritSettings = true;
							computerInfo.WindowsArchiveAllEvents = true;
							computerInfo.WindowsVistaSubscription = false;
							computerInfo.W3CInheritSettings = true;
							computerInfo.W3cArchiveAll = true;
							computerInfo.SyslogInheritSettings = true;
							computerInfo.SyslogArchiveAll = true;
							computerInfo.SyslogProcessEvents = true;
							computerInfo.SNMPTrapsInheritSettings = true;
							computerInfo.SNMPTrapsArchiveAll = true;
							computerInfo.SNMPTrapsProcessEvents = true;
							computerInfo.SNMPTrapsDecodeMessages = false;
							computerInfo.SNMPTrapsDecodePassword = "";
							computerInfo.InheritChecks = true;
							computerInfo.Profiles = new List<Guid>();
							computerInfo.GroupId = this.GroupId;
							// The order matters: SQL servers are always made servers, then
							// overflow workstations take server licences until noServNeed reaches
							// zero, and the rest inherit the group's type.
							if (sqlServers.Contains(computerInfo.Name)) {
								computerInfo.InheritIsServer = false;
								computerInfo.IsServer = true;
							} else if (this.noServNeed > 0) {
								computerInfo.InheritIsServer = false;
								computerInfo.IsServer = true;
								noServNeed--;
							} else {
								computerInfo.InheritIsServer = true;
							}
							listComputers.Add(computerInfo);

							// The first pass fills progress 0 to 30%, and only for accepted
							// machines. For example, the 4th of 10 gives 12%.
							this.backgroundWorkerComputers.ReportProgress((count *30) / this.Computers.Count);
							// Every name is prefixed with ", ", and the final Trim strips the
							// commas at the ends.
							configuredComputers += ", " + computer;
							if (IsLimited) {
								// In limited mode, a name that was already in the group is saved
								// from its earlier record rather than the fresh defaults, so its
								// settings carry over.
								ComputerInfo crmiComputer = ComputerFromCrmi(computerInfo.Name);
								if (crmiComputer != null) {
									listComputers[listComputers.Count - 1] = crmiComputer;
								}
							}
                } else {
							result = false;
							// At most 7 names are listed, then ",... " once. The count goes on so
							// later names are dropped.
							if (badCount < 7) {
								badComputers = badComputers + ", " + computer.ToUpper(CultureInfo.InvariantCulture);
							} else if (badCount == 7) {
								badComputers += ",... ";
							}
							badCount++;
                }
            }

			count = 0;
			// Machines are saved only after every name has been checked, so progress moves from
			// the check phase into the save phase.
			foreach (ComputerInfo computerInfo in listComputers) {
				count++;
				//save computer here
				crmiComputersManager.AddComputer(computerInfo);
				// add computerId to computersIds
				ComputersIds.Add(computerInfo.Id);
				// The second pass fills 30 to 100%. The divisor is never zero here, because the
				// loop only runs when the list has items.
				this.backgroundWorkerComputers.ReportProgress(30 + (count * 70) / listComputers.Count);
			}
            
            if (!result) {
                // This removes the leading comma that the ", " prefix left behind.
                badComputers = badComputers.Trim(",".ToCharArray());
                // SaveData runs on the worker thread, so the message box is marshalled to the UI
                // thread. Invoke blocks the worker until the box is closed.
                this.Invoke(new DelegateNotifyComputersNotAdded(this.NotifyComputersNotAdded), new object[] { badComputers });
            }

            // Trim removes only commas, so ", PC1, PC2" becomes " PC1, PC2" with its leading
            // space.
            return configuredComputers.Trim(",".ToCharArray());
        }

        /// <summary>
        /// Exact, case-sensitive search of oldComputers that returns the first match or null. Only
        /// limited mode calls it, after oldComputers has been loaded.
        /// </summary>
        private ComputerInfo ComputerFromCrmi(string name) {
            foreach (ComputerInfo computerInfo in oldComputers) {
                if (computerInfo.Name == name) {
                    return computerInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. The resource text is formatted with an empty
        /// argument, and the names follow after a blank line.
        /// </summary>
        private void NotifyComputersNotAdded(string computers) {
            MsgBox.Show(String.Format(Resources.ComputersAlreadyMonitored, "") + "\n\n" + computers, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Add needs non-blank text and Remove needs at least one selected row. The text and
        /// selection events call this to keep both buttons current.
        /// </summary>
        private void UpdateComputersPage() {
            btnAdd.Enabled = this.edComputer.Text.Trim().Length > 0;
            btnRemove.Enabled = this.lvComputers.SelectedIndices.Count > 0;
        }

		/// <summary>
		/// The reserved characters include space, comma, slash and semicolon. For example, " PC
		/// 01,x " becomes "PC01x".
		/// </summary>
		private string GetValidString(string Value) {
			Value = Value.Trim();
			string result = "";
			for (int i = 0; i < Value.Length; i++) {
				// Passing true drops control characters as well as reserved ones.
				if (this.IsValidChar(Value[i], true)) {
					result = result + Value[i];
				}
			}
			return result;
		}

        /// <summary>
        /// With suppressShift false (typing), control codes 0-31 such as Backspace still reach the
        /// text box. With true (import), they are dropped.
        /// </summary>
        private bool IsValidChar(int Value, bool suppressShift) {
            // Letters, digits, '-', '.' and '_' are not in this set, so they pass.
            string reservedWords = "`~!@#$^&*()=+[]{}\\|;:'\",<>/?% ";
            if (suppressShift && Value <= 31)
                return false;
            for (int i = 0; i < reservedWords.Length; i++) {
                if (reservedWords[i] == Value)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The source is cleared and refilled from every machine of every domain, so machines that
        /// were removed from the domains drop out of the suggestions.
        /// </summary>
        private void RebuidComputersAutoComplete() {
            this.edComputer.AutoCompleteCustomSource.Clear();
            List<Computer> computersList = domains.GetAllComputers();
            foreach (Computer comp in computersList) {
                this.edComputer.AutoCompleteCustomSource.Add(comp.Name);
            }
        }

        /// <summary>
        /// Passing false locks the page while saving and shows the wait title. Passing true
        /// restores it, as on load and after a failed save.
        /// </summary>
        private void EnableComputersPage(bool enable) {
          
            this.panelComputers.Enabled = enable;
            this.wizard.NextEnabled = enable;
            this.wizard.CancelEnabled = enable;
            if (enable) {
                this.headerSelectComputers.Title = Resources.SelectComputers;
            } else {
                this.headerSelectComputers.Title = Resources.PleaseWait;
            }
        }

       
        /// <summary>
        /// Builds a fresh validator from the stored licence key on each call.
        /// </summary>
        private int GetLicensedComputersCount() {
            selmcrmi.Licensing licensing = new selmcrmi.Licensing();
            General.LicenseValidator LicenseValidator = new LicenseValidator(licensing.LicenseKey);
            // A negative allowance is reported as 0.
            if (LicenseValidator.ComputersAllowed < 0)
                return 0;
            return LicenseValidator.ComputersAllowed;
        }

        /// <summary>
        /// For a read-only user this warns and returns false, so CloseFromNext never starts the
        /// save.
        /// </summary>
        private bool CanSave() {
            if (this.isReadOnly)
               {
                   MsgBox.Show(Resources.NotEnoughRights, MessageBoxButtons.OK, MessageBoxIcon.Warning);
               }
            
            return !this.isReadOnly;
        }

        /// <summary>
        /// Outside a limited group the warning is always hidden. A limited group with 6 machines
        /// shows it; one with 5 does not.
        /// </summary>
        private void ShowWarning() {
            bool showWarn = false;
            if (IsLimited) {
                // A limited group with more than 5 machines shows the warning panel in place of
                // the info box.
                if (computers.Count > 5) {
                    showWarn = true;
                }
            }
            pnlWarnSources.Visible = showWarn;
            lblLine.Visible = showWarn;
            groupBox3.Visible = !showWarn;
        }

        #region Properties
        /// <summary>
        /// Returns the form's own list. Changing it from outside skips dictionaryComputers and the
        /// virtual size.
        /// </summary>
        public List<string> Computers {
            get { return this.computers; }
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public List<int> Profiles {
            get { return null; }
        }

        /// <summary>
        /// Set this before showing the form to share a manager. Otherwise each method that needs
        /// one creates it when it finds none.
        /// </summary>
        public ComputersManager CrmiComputersManager {
            get { return crmiComputersManager; }
            set { crmiComputersManager = value; }
        }

        /// <summary>
        /// Set this before the form loads; the group is looked up during loading, the licence check
        /// and the save.
        /// </summary>
        public Guid GroupId {
            get { return this.groupId; }
            set { this.groupId = value; }
        }

        /// <summary>
        /// Checked only when saving; the list itself can still be edited.
        /// </summary>
        public bool IsReadOnly {
            get { return this.isReadOnly; }
            set { this.isReadOnly = value; }
        }

        /// <summary>
        /// Created on first use, so it is never null for readers.
        /// </summary>
        public List<Guid> ComputersIds {
            // After a successful save this holds the ids read from each machine after AddComputer,
            // in save order.
            get {
                if (this.computersIds == null) {
                    computersIds = new List<Guid>();
                }
                return this.computersIds;
            }
            set {
                this.computersIds = value;
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Matches NotifyComputersNotAdded so that SaveData can Invoke it from the worker thread.
        /// </summary>
        private delegate void DelegateNotifyComputersNotAdded(string computers);

        /// <summary>
        /// Reads computerToFind rather than taking a parameter, so set computerToFind before
        /// FindIndex runs.
        /// </summary>
        private bool FindComputerPredicate(string computer) {
            return string.Compare(this.computerToFind, computer, true) == 0;
        }

        private void btnAdd_Click(object sender, EventArgs e) {
            if (this.edComputer.Text.Trim().Length > 0) {
                this.computerToFind = this.edComputer.Text.Trim();
                // The map key is the exact typed text, so an existing row with the same spelling
                // is selected instead of being added twice.
                int index = dictionaryComputers.ContainsKey(this.computerToFind) ? dictionaryComputers[this.computerToFind] : -1;
                if (index > -1) {
                    this.lvComputers.SelectedIndices.Clear();
                    this.lvComputers.SelectedIndices.Add(index);
                    this.lvComputers.EnsureVisible(index);
                } else {
                    // The trimmed text is stored as typed, so "pc01" and "PC01" become separate
                    // rows.
                    this.computers.Add(this.computerToFind);
                    dictionaryComputers.Add(this.computerToFind, this.computers.Count - 1);
                    this.lvComputers.VirtualListSize = this.computers.Count;
                }
                edComputer.SelectAll();
                edComputer.Focus();
            }
            // Runs even when nothing was added, so the warning always reflects the current count.
            ShowWarning();
        }

        private void lvComputers_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) {
            // The item is created before the try, so the list gets an item even if filling it
            // throws.
            e.Item = new ListViewItem("");
            try {
                // A virtual ListView needs an item for every request, so out-of-range indices get
                // a blank item. Image 5 is the computer icon in imageList.
                if (e.ItemIndex >= 0 && e.ItemIndex < this.computers.Count) {
                    e.Item.Text = this.computers[e.ItemIndex];
                    e.Item.ImageIndex = 5; //computer image
                }
            } catch (Exception ex) {
                LANDETROLog.LogError(ex.Message);
            }
        }

        private void wizardPageComputers_CloseFromNext(object sender, PageEventArgs e) {
            validationError = false;
            
            // Validation shows its own message boxes before returning false.
            if (!this.ValidateComputersPage()) {
                // Pointing the page back at itself keeps the wizard on the Computers page.
                e.Page = this.wizardPageComputers;
                validationError = true;
                return;
            }

            if (CanSave()) {
                this.backgroundWorkerComputers.RunWorkerAsync();
                // Next and Cancel stay disabled until the worker completes. The completion handler
                // then closes the form with OK.
                this.EnableComputersPage(false);
                this.UseWaitCursor = true;
            }
        }

        private void btnSelect_Click(object sender, EventArgs e) {
            // Same file the constructor loaded, so edits made in the dialog persist for the next
            // session.
            selmcrmi.GlobalConfig globalConfig = new selmcrmi.GlobalConfig();
            string path = globalConfig.DataFolder + "\\toolcfg_computers.xml";
            DSelectComputers dlg = new DSelectComputers();
            dlg.Domains = this.domains;
            if (dlg.ShowDialog() == DialogResult.OK) {
                int index;
                foreach (string comp in dlg.SelectedComputers) {
                    this.computerToFind = comp;
                    // Picked machines are matched case-insensitively against the list.
                    index = this.computers.FindIndex(this.FindComputerPredicate);
                    if (index < 0) {
                        this.computers.Add(comp);
                        // The map key uses the picked spelling, while FindIndex above ignores
                        // case.
                        dictionaryComputers.Add(comp, this.computers.Count - 1);
                    }
                }
                // Set once after the loop, so the list is redrawn a single time.
                this.lvComputers.VirtualListSize = this.computers.Count;
            }
            // The domains file is saved even when the dialog is cancelled, and autocomplete is
            // rebuilt from it.
            dlg.Domains.SaveToFile(path);
            RebuidComputersAutoComplete();
            ShowWarning();
        }

        /// <summary>
        /// Delete in the list view also runs this handler.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            // Removing from the highest selected index down keeps the lower indices valid while
            // the list shrinks.
            for (int i = this.lvComputers.SelectedIndices.Count - 1; i >= 0; --i) {
                // The map entry is removed while the index still points to this name.
                dictionaryComputers.Remove(this.computers[this.lvComputers.SelectedIndices[i]]);
                this.computers.RemoveAt(this.lvComputers.SelectedIndices[i]);
            }
            // Removal shifts every later name, so the name-to-index map is rebuilt from scratch.
            dictionaryComputers.Clear();
            for (int i = 0; i < this.computers.Count; i++) {
                dictionaryComputers[this.computers[i]] = i;
            }
            // A failure to resize the virtual list is only logged, so the cursor and buttons are
            // still restored.
            try {
                this.lvComputers.VirtualListSize = this.computers.Count;
            } catch (Exception ex) {
                LANDETROLog.LogWarning(ex.Message);
            }
            this.Cursor = Cursors.Default;
            // Nothing is selected any more, so Remove is re-evaluated.
            this.UpdateComputersPage();
            ShowWarning();
        }

        private void btnImport_Click(object sender, EventArgs e) {
            if (this.openFileDialog.ShowDialog(this) == DialogResult.OK) {
                // The using block closes the file even when reading throws.
                using (StreamReader reader = new System.IO.StreamReader(this.openFileDialog.FileName)) {
                    string lineRead;
                    while ((lineRead = reader.ReadLine()) != null) {
                        lineRead = GetValidString(lineRead);
                        // GetValidString has already removed space, comma, slash and semicolon, so
                        // a non-empty line always splits into one word. For example, "PC01; PC02"
                        // becomes the single name "PC01PC02".
                        string[] words = lineRead.Trim().Split(" ,/;".ToCharArray());
                        // A line is kept only if something is left after cleaning.
                        if (lineRead.Trim().Length > 0 && words.Length == 1) {
                            this.computerToFind = lineRead;
                            // This exact-case lookup skips only names spelled exactly as an
                            // existing row.
                            int index = dictionaryComputers.ContainsKey(this.computerToFind) ? dictionaryComputers[this.computerToFind] : -1; 
                            if (index < 0) {
                                this.computers.Add(lineRead);
                                dictionaryComputers.Add(lineRead, this.computers.Count - 1);
                            }
                        }
                    }
                    // Set once after the whole file has been read.
                    this.lvComputers.VirtualListSize = this.computers.Count;
                }
            }
            ShowWarning();
        }

        private void edComputer_TextChanged(object sender, EventArgs e) {
            this.UpdateComputersPage();
        }

        private void lvComputers_SelectedIndexChanged(object sender, EventArgs e) {
            this.UpdateComputersPage();
        }

        private void lvComputers_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
            this.UpdateComputersPage();
        }

        private void lvComputers_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Delete) {
                // Delete reuses the Remove handler, which ignores its arguments.
                this.btnRemove_Click(sender, null);
            } else {
                if (e.KeyCode == Keys.A && e.Control) {
                    // Ctrl+A selects every row of the virtual list one index at a time.
                    for (int i = 0; i < this.lvComputers.VirtualListSize; i++) {
                        lvComputers.SelectedIndices.Add(i);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs on a worker thread. An exception from SaveData arrives in e.Error at completion
        /// instead of being thrown here.
        /// </summary>
        private void backgroundWorkerComputers_DoWork(object sender, DoWorkEventArgs e) {
            // The returned comma list becomes e.Result for the audit entries.
            e.Result = this.SaveData();
        }

        private void backgroundWorkerComputers_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            // Runs on the UI thread and replaces the wizard title set by LoadComputersPage until
            // the form closes.
            this.Text = "Progress: " + e.ProgressPercentage.ToString() + "%";
        }

        private void backgroundWorkerComputers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // On failure the page is unlocked so the user can retry, and no audit entry is
            // written.
            if (e.Error != null) {
                LANDETROLog.LogError(e.Error.Message);
                MsgBox.Show(e.Error.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.UseWaitCursor = false;
                this.EnableComputersPage(true);
                return;
            }
            // e.Result is the comma list that SaveData returned.
            EventsManagerAudit.Audit.LogInfoDB((int)AuditActions.cAddComputer,
                string.Format(Resources.AuditAddComputer, e.Result as string));

            string groupName;
            // If the group cannot be found, its GUID is used in the audit text instead.
            groupName = crmiComputersManager.GetGroup(GroupId) == null ? GroupId.ToString() : crmiComputersManager.GetGroup(GroupId).Name;

            // Commas become semicolons in the audit detail, so the group:list entry holds no
            // commas.
            AuditOperation.LogInfo("New Comp. Wizard : Event sources added",
            groupName + ":" + e.Result.ToString().Replace(",", ";")
            );
			
            if (crmiComputersManager == null) {
                crmiComputersManager = new ComputersManager();
            }
            this.UseWaitCursor = false;
            // IsBusy is already false inside this handler, so FormClosing lets this close go
            // through.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
		
		private void NewComputerWizard_FormClosing(object sender, FormClosingEventArgs e) {
			// The form cannot close while machines are being saved.
			if (this.backgroundWorkerComputers.IsBusy)
				e.Cancel = true;
			// A failed page validation still ends in a close request, and this cancels exactly one
			// such request. The flag then clears, so Cancel works afterwards.
			if (this.validationError) {
				this.validationError = false;
				e.Cancel = true;
			}
		}

        /// <summary>
        /// Rejected keys are swallowed with a beep. Backspace and other control codes pass, because
        /// suppressShift is false.
        /// </summary>
        private void edComputer_KeyPress(object sender, KeyPressEventArgs e) {
            if (!this.IsValidChar(e.KeyChar, false)) {
                e.Handled = true;
                MsgBox.MessageBeep(int.MaxValue);
            }
        }

        private void edComputer_Enter(object sender, EventArgs e) {
            // While typing, Enter adds the name. On leaving the box, Enter goes back to pressing
            // Next.
            this.AcceptButton = btnAdd;
        }

        /// <summary>
        /// Pairs with edComputer_Enter so that Enter presses Next once the focus leaves the box.
        /// </summary>
        private void edComputer_Leave(object sender, EventArgs e) {
            this.AcceptButton = wizard.btnNext;
        }

        private void backgroundWorkerCheckOS_DoWork(object sender, DoWorkEventArgs e) {
            // Runs CheckWinVersion away from the UI thread because it calls GetOSHelper for each
            // row.
            e.Result = this.CheckWinVersion();
        }

        private void backgroundWorkerCheckOS_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // -1 means no row was flagged. The wizard and cursor are restored whatever the
            // outcome.
            this.indexOSWrongRow = (int)e.Result;
            this.UseWaitCursor = false;
            this.wizard.Enabled = true;
        }

        private void lnklabelTellMeMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Process.Start hands LinkAddEventSources to the shell to open.
            System.Diagnostics.Process.Start(this.LinkAddEventSources);
        }
		
		/// <summary>
		/// components owns imageList and imageListStates, which were created with it, so disposing
		/// it releases them.
		/// </summary>
		protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer-built layout whose sizes and texts come from the form's resources. lvComputers
		/// runs in virtual mode, so its rows come only from RetrieveVirtualItem.
		/// backgroundWorkerComputers has WorkerReportsProgress set, which SaveData's ReportProgress
		/// calls require.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewComputerWizard));
			this.wizard = new CommonUtils.Wizard.Wizard();
			this.wizardPageComputers = new CommonUtils.Wizard.WizardPage();
			this.panelComputers = new System.Windows.Forms.Panel();
			this.lblLine = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.lvComputers = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.btnImport = new System.Windows.Forms.Button();
			this.btnSelect = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.edComputer = new System.Windows.Forms.TextBox();
			this.lblAddComputers = new System.Windows.Forms.Label();
			this.pnlWarnSources = new System.Windows.Forms.Panel();
			this.lnklabelTellMeMore = new System.Windows.Forms.LinkLabel();
			this.pictWarning = new System.Windows.Forms.PictureBox();
			this.lblErrorComputer = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.headerSelectComputers = new CommonUtils.Wizard.Header();
			this.imageListStates = new System.Windows.Forms.ImageList(this.components);
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.backgroundWorkerComputers = new System.ComponentModel.BackgroundWorker();
			this.backgroundWorkerCheckOS = new System.ComponentModel.BackgroundWorker();
			this.wizard.SuspendLayout();
			this.wizardPageComputers.SuspendLayout();
			this.panelComputers.SuspendLayout();
			this.pnlWarnSources.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictWarning)).BeginInit();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.SuspendLayout();
			// 
			// wizard
			// 
			this.wizard.Controls.Add(this.wizardPageComputers);
			resources.ApplyResources(this.wizard, "wizard");
			this.wizard.IsDisableButtons = false;
			this.wizard.Name = "wizard";
			this.wizard.Pages.AddRange(new CommonUtils.Wizard.WizardPage[] {
            this.wizardPageComputers});
			// 
			// wizardPageComputers
			// 
			this.wizardPageComputers.Controls.Add(this.panelComputers);
			this.wizardPageComputers.Controls.Add(this.headerSelectComputers);
			resources.ApplyResources(this.wizardPageComputers, "wizardPageComputers");
			this.wizardPageComputers.IsFinishPage = false;
			this.wizardPageComputers.Name = "wizardPageComputers";
			this.wizardPageComputers.CloseFromNext += new CommonUtils.Wizard.PageEventHandler(this.wizardPageComputers_CloseFromNext);
			// 
			// panelComputers
			// 
			this.panelComputers.Controls.Add(this.lblLine);
			this.panelComputers.Controls.Add(this.lblInfo);
			this.panelComputers.Controls.Add(this.lvComputers);
			this.panelComputers.Controls.Add(this.btnImport);
			this.panelComputers.Controls.Add(this.btnSelect);
			this.panelComputers.Controls.Add(this.btnRemove);
			this.panelComputers.Controls.Add(this.btnAdd);
			this.panelComputers.Controls.Add(this.edComputer);
			this.panelComputers.Controls.Add(this.lblAddComputers);
			this.panelComputers.Controls.Add(this.pnlWarnSources);
			this.panelComputers.Controls.Add(this.groupBox3);
			resources.ApplyResources(this.panelComputers, "panelComputers");
			this.panelComputers.Name = "panelComputers";
			// 
			// lblLine
			// 
			this.lblLine.BackColor = System.Drawing.Color.Transparent;
			this.lblLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.lblLine, "lblLine");
			this.lblLine.Name = "lblLine";
			// 
			// lblInfo
			// 
			resources.ApplyResources(this.lblInfo, "lblInfo");
			this.lblInfo.Name = "lblInfo";
			// 
			// lvComputers
			// 
			this.lvComputers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lvComputers.FullRowSelect = true;
			this.lvComputers.HideSelection = false;
			resources.ApplyResources(this.lvComputers, "lvComputers");
			this.lvComputers.Name = "lvComputers";
			this.lvComputers.SmallImageList = this.imageList;
			this.lvComputers.UseCompatibleStateImageBehavior = false;
			this.lvComputers.View = System.Windows.Forms.View.Details;
			this.lvComputers.VirtualMode = true;
			this.lvComputers.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvComputers_ItemSelectionChanged);
			this.lvComputers.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lvComputers_RetrieveVirtualItem);
			this.lvComputers.SelectedIndexChanged += new System.EventHandler(this.lvComputers_SelectedIndexChanged);
			this.lvComputers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvComputers_KeyDown);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "folder16.ico");
			this.imageList.Images.SetKeyName(1, "profilewin16.ico");
			this.imageList.Images.SetKeyName(2, "Pluginw3c16.ico");
			this.imageList.Images.SetKeyName(3, "PluginSyslog16.ico");
			this.imageList.Images.SetKeyName(4, "evt.ico");
			this.imageList.Images.SetKeyName(5, "Computer16.ico");
			// 
			// btnImport
			// 
			resources.ApplyResources(this.btnImport, "btnImport");
			this.btnImport.Name = "btnImport";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// btnSelect
			// 
			resources.ApplyResources(this.btnSelect, "btnSelect");
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// edComputer
			// 
			resources.ApplyResources(this.edComputer, "edComputer");
			this.edComputer.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
			this.edComputer.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			this.edComputer.Name = "edComputer";
			this.edComputer.TextChanged += new System.EventHandler(this.edComputer_TextChanged);
			this.edComputer.Enter += new System.EventHandler(this.edComputer_Enter);
			this.edComputer.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edComputer_KeyPress);
			this.edComputer.Leave += new System.EventHandler(this.edComputer_Leave);
			// 
			// lblAddComputers
			// 
			resources.ApplyResources(this.lblAddComputers, "lblAddComputers");
			this.lblAddComputers.Name = "lblAddComputers";
			// 
			// pnlWarnSources
			// 
			this.pnlWarnSources.BackColor = System.Drawing.Color.Gold;
			this.pnlWarnSources.Controls.Add(this.lnklabelTellMeMore);
			this.pnlWarnSources.Controls.Add(this.pictWarning);
			this.pnlWarnSources.Controls.Add(this.lblErrorComputer);
			resources.ApplyResources(this.pnlWarnSources, "pnlWarnSources");
			this.pnlWarnSources.Name = "pnlWarnSources";
			// 
			// lnklabelTellMeMore
			// 
			resources.ApplyResources(this.lnklabelTellMeMore, "lnklabelTellMeMore");
			this.lnklabelTellMeMore.LinkColor = System.Drawing.Color.RoyalBlue;
			this.lnklabelTellMeMore.Name = "lnklabelTellMeMore";
			this.lnklabelTellMeMore.TabStop = true;
			this.lnklabelTellMeMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklabelTellMeMore_LinkClicked);
			// 
			// pictWarning
			// 
			this.pictWarning.Image = global::Computers.Properties.Resources.warn2;
			resources.ApplyResources(this.pictWarning, "pictWarning");
			this.pictWarning.Name = "pictWarning";
			this.pictWarning.TabStop = false;
			// 
			// lblErrorComputer
			// 
			resources.ApplyResources(this.lblErrorComputer, "lblErrorComputer");
			this.lblErrorComputer.Name = "lblErrorComputer";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Controls.Add(this.pictureBox3);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// pictureBox3
			// 
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// headerSelectComputers
			// 
			this.headerSelectComputers.BackColor = System.Drawing.SystemColors.Control;
			this.headerSelectComputers.CausesValidation = false;
			resources.ApplyResources(this.headerSelectComputers, "headerSelectComputers");
			this.headerSelectComputers.Image = global::Computers.Properties.Resources.Computer48;
			this.headerSelectComputers.Name = "headerSelectComputers";
			this.headerSelectComputers.TabStop = false;
			// 
			// imageListStates
			// 
			this.imageListStates.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListStates.ImageStream")));
			this.imageListStates.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListStates.Images.SetKeyName(0, "stateUnchecked.ico");
			this.imageListStates.Images.SetKeyName(1, "stateChecked.ico");
			this.imageListStates.Images.SetKeyName(2, "stateIntermediar.ico");
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "*.txt";
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			this.openFileDialog.RestoreDirectory = true;
			this.openFileDialog.ShowReadOnly = true;
			// 
			// backgroundWorkerComputers
			// 
			this.backgroundWorkerComputers.WorkerReportsProgress = true;
			this.backgroundWorkerComputers.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerComputers_DoWork);
			this.backgroundWorkerComputers.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerComputers_ProgressChanged);
			this.backgroundWorkerComputers.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerComputers_RunWorkerCompleted);
			// 
			// backgroundWorkerCheckOS
			// 
			this.backgroundWorkerCheckOS.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCheckOS_DoWork);
			this.backgroundWorkerCheckOS.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerCheckOS_RunWorkerCompleted);
			// 
			// NewComputerWizard
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.wizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewComputerWizard";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewComputerWizard_FormClosing);
			this.Load += new System.EventHandler(this.NewComputerWizard_Load);
			this.wizard.ResumeLayout(false);
			this.wizardPageComputers.ResumeLayout(false);
			this.panelComputers.ResumeLayout(false);
			this.panelComputers.PerformLayout();
			this.pnlWarnSources.ResumeLayout(false);
			this.pnlWarnSources.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictWarning)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
