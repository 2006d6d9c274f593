/*
 * Builds and refreshes a licensing page that shows the current license state and lists the event
 * sources covered by it. RefreshData reads the key, license data and machine counts, then shows
 * one of three designer panels (valid, evaluation or reseller, invalid) and fills its labels and
 * message text. It also sets the bottom note bar and, for a hacked key, swaps the shared
 * user-rights policy. The "Show details" links start a background worker that builds a cached list
 * of ListViewItems. The virtual ListView reads that list by index, and column clicks sort it in
 * place. Leaving the page drops the cache so the next view rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using CalvaTro;
using CalvaTro.UI;
using General.Properties;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.Authentication;
using selmcrmi.SQLServerAudit;

using Monitor;
using Nagware;

using CommonUtils;
using CommonUtils.Panels;

using EventsManagerAudit;

namespace General
{
    public partial class LicensingPage : UserControl
    {
        #region Global Variables

        /// <summary>
        /// Machine type codes compared against the low 16 bits of
        /// ComputerInfo.MachineFunctionalType. BuildComputerList tests them as exact values in a
        /// switch, not as combinable flags, so a value such as 0x3 falls to the default branch.
        /// </summary>
        protected const int UNKNOWN_OS = 0x0;
        protected const int WIN_OS_SERVER = 0x1;
        protected const int WIN_OS_WORKSTATION = 0x2;
        protected const int NON_WIN_OS = 0x4;
        protected const int DEFAULT_SERVER = 0x8;

        /// <summary>
        /// Set to false at construction and after a license warning, and to true after a key edit.
        /// </summary>
        private bool updateLicenseBand;
        /// <summary>
        /// Both are loaded lazily by LoadHelpTopics from the help-topics XML, and stay null until
        /// the first help request. helpFile is the full path (home folder plus the configured file
        /// name).
        /// </summary>
        private string helpTopicGeneral, helpFile;
        /// <summary>
        /// Character range of the "click here" phrase in whichever rich text message RefreshData
        /// formatted last. Both message boxes share these fields, and the mouse handlers treat a
        /// start of 0 as "no link". The range is inclusive at both ends.
        /// </summary>
        private int selectionClickHereStart, selectionClickHereEnd;
        /// <summary>
        /// Knowledge-base link target, loaded together with the help topics the first time
        /// LaunchKBaseArticle needs it.
        /// </summary>
        private string linkKbase;

        /// <summary>
        /// Reused across list builds, and replaced with a fresh instance when IsKeyChanged is set
        /// after a license key edit.
        /// </summary>
        private ComputersManager crmiComputers = null;
        private SQLServerAuditSettings sqlAuditSettings = null;
        /// <summary>
        /// Cached rows for the virtual list view. Null means the list must be rebuilt before
        /// showing details. The background worker fills it, and column clicks sort it in place.
        /// </summary>
        private List<ListViewItem> computersList = null;
        /// <summary>
        /// Column index used by CompareComputers, where -1 disables sorting. Load resets it to 0
        /// ascending.
        /// </summary>
        private int sortColumnIndexComputers = 0;
        private bool sortAscendingComputers = false;
        /// <summary>
        /// Raised by EditLicense so the next BuildComputerList creates a new ComputersManager and
        /// the evaluation details link refills the list even when a cache exists.
        /// </summary>
        private bool IsKeyChanged = false;
        private CalvaTro.IFramework framework;

        /// <summary>
        /// Combined with the key's hacked or suspect state in EditLicense to decide whether the key
        /// dialog may change the key.
        /// </summary>
        private bool isReadOnly = false;

        #endregion
        #region Winform Admin Code

        public LicensingPage()
        {
            InitializeComponent();

            // The renderer can only be assigned after InitializeComponent has created
            // menuLicenseExpired.
            this.menuLicenseExpired.Renderer = new CalvaTro.UI.ToolStrips.ContextMenuStripRenderer();

            this.updateLicenseBand = false;
        }

        /// <summary>
        /// Host framework used for bottom note bars, inter-page requests and shared objects. It
        /// must be set before the page loads, because RefreshData calls into it at once.
        /// </summary>
        public CalvaTro.IFramework Framework
        {
            get
            {
                return this.framework;
            }
            set
            {
                this.framework = value;
            }
        }

        /// <summary>
        /// Read-only flag passed to the license key dialog. EditLicense overrides it when the key
        /// is hacked or suspect.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
            }
        }
        #endregion

        #region Licensing Bottom Note
        private void LicensingPage_Load(object sender, EventArgs e)
        {
            // At design time no Framework is assigned, so RefreshData would fail. The designer
            // only needs the layout.
            if (DesignMode)
                return;

            RefreshData();

            // The sort state is reset after the refresh, so the first column click on column 0
            // toggles to descending.
            this.sortColumnIndexComputers = 0;
            this.sortAscendingComputers = true;
        }

        /// <summary>
        /// Rebuilds every label, panel and border from the current license state. It branches on a
        /// hacked key first, then a suspect key, then unlicensed sub-states (eval, eval expired,
        /// reseller, reseller expired, invalid), and finally licensed. It ends by resizing panels
        /// and asking the monitor page to reapply user rights. EditLicense calls it again after a
        /// key change.
        /// </summary>
        public void RefreshData()
        {
            this.lbHacked.Visible = false;
            // Clears the bottom note with empty text first. A warning shown below replaces it only
            // when the evaluation is close to its end.
            Framework.ShowBottomNoteBar("", CalvaTro.BottomNoteType.InformationBand, new EventHandler(OnBottomNoteClick));

            Branding B = new Branding();
            lblProduct.Text = B.GetProperty("ProductNameLong");
            lblCopyright.Text = B.GetProperty("Copyright").Replace("(c)", "©");

            // Three sources are read here. Licensing gives the stored key and its hacked or
            // suspect flags, LicenseValidator parses that key for limits, and GetLicenseData gives
            // evaluation state and statistics.
            Licensing L = new Licensing();
            lblLicenseKey.Text = L.LicenseKey;
            LicenseValidator licenseValidator = new LicenseValidator(L.LicenseKey);

            LicenseData Ld = StaticFunctions.GetLicenseData();

            // These three controls are hidden on every refresh, and only the matching branch below
            // shows them again, so a previous state cannot leave them visible.
            pnlInvalidKey.Visible = false;
            linkResellerAboutToExpire.Visible = false;
            linkResellerExpired.Visible = false;

            // Remaining server allowance: allowed servers minus counted servers, floored at zero.
            // For example, 10 allowed and 13 counted gives -3, which is shown as 0.
            int machines_in_use_servers = licenseValidator.ServersAllowed - ComputerTypes.ServersCount;
            if (machines_in_use_servers < 0)
                machines_in_use_servers = 0;

            // Same calculation for workstations. For example, 25 allowed and 20 counted gives 5.
            int machines_in_use_workstation = licenseValidator.WorkstationsAllowed - ComputerTypes.WorkstationsCount;
            if (machines_in_use_workstation < 0)
                machines_in_use_workstation = 0;

            // A nonzero count selects the "...Disable" resource strings below, which take this
            // number as an extra format argument.
            int disabled_machines_count = selmcrmi.ServiceState.ComputersInfo.DisabledMachinesCount;

            // Warns when an unlicensed install has 5 or fewer days left. For example,
            // EvaluationDays 30 and DaysPassed 27 gives 3 days. An expired evaluation yields zero
            // or a negative value, which also passes this test.
            if (!Ld.IsLicensed && ((Ld.EvaluationDays - Ld.DaysPassed) <= 5))
            {
                // StaticFunctions maps the license data to the operation code 1 to 7 that
                // ShowLicenseWarning understands.
                int op = StaticFunctions.GetOperationType(Ld);
                this.ShowLicenseWarning(op, (Ld.EvaluationDays - Ld.DaysPassed));
                this.updateLicenseBand = false;
            }

            this.lblEvalDaysValue.Visible = true;

            this.pnlCompList.Visible = false;
            lnkLabelShowDetailsEval.Text = Resources.ShowDetailsString;
            lnkShowDetails.Text = Resources.ShowDetailsString;
            lnkLabelShowDetailsInvalid.Text = Resources.ShowDetailsString;

            // Logs the invalid flag of the license data under the "license type" label.
            LANDETROLog.LogInfo("license type: " + Ld.IsInvalid.ToString());
            DateTime d = DateTime.Now;
            // Whole days since the key was last validated. Only the suspect-key branch uses it, to
            // count down from 30.
            TimeSpan ts = DateTime.Now - L.LastValidDate;

            int passedDays = ts.Days;
            
            // Bold font applied to the "Buy now" phrase (and in the invalid case to the note and
            // update phrases) after RichTextBox.Find selects them.
            Font bold = new Font(rchMessage.Font, FontStyle.Bold);

            // Both a hacked and a suspect key ask the plnware page to show its suspect-key message
            // before this page fills its own panels.
            if (L.SuspectKey || L.HackedKey)
            {
                this.Framework.SendRequest("plnware", "idComputers", "select", false, "showsuspectmsg");
            }

            // Hacked key: shows the evaluation-style panel with an error border. It also replaces
            // the logged-in user's rights policy with one granting only database access. The final
            // else branch restores that policy from the backup copy.
            if (L.HackedKey)
            {
                    panelDataNagware.Visible = true;
                    panelValidData.Visible = false;
                    panelDataInvalid.Visible = false;
                    // Only the height changes; the width keeps whatever anchoring has given the
                    // panel. 360 fits the taller evaluation panel.
                    this.borderedPanel.Size = new Size(this.borderedPanel.Size.Width, 360);

                    this.lblEvalDaysValue.Text = String.Format(Resources.HackedKeyDays);

                    if (disabled_machines_count > 0)
                        this.lblLicenseTypeValue.Text = String.Format(Resources.SuspectLicenseTypeFullDisable, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString(), disabled_machines_count.ToString());
                    else
                        this.lblLicenseTypeValue.Text = String.Format(Resources.SuspectLicenseTypeFull, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString());

                    this.lblLicenseValue.Text = L.LicenseKey.ToString();
                    this.rchMessage.Text = Resources.MessageSuspectLic;
                    // RichTextBox.Find selects the matched phrase, so the font and color
                    // assignments that follow apply to that selection. The "click here" range is
                    // then stored for the mouse handlers.
                    this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.BuyNowMessage);
                    this.rchMessage.SelectionFont = bold;
                    this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.ClickHereString);
                    this.rchMessage.SelectionFont = new Font(this.rchMessage.Font, FontStyle.Underline);
                    this.rchMessage.SelectionColor = Color.RoyalBlue;
                    this.selectionClickHereStart = this.rchMessage.SelectionStart;
                    // The link range end is the start plus the phrase length. For example, a
                    // phrase of 10 characters found at 40 gives the range 40 to 50.
                    this.selectionClickHereEnd = this.rchMessage.SelectionStart + Resources.ClickHereString.Length;

                    this.btnBuyNow.Visible = true;
                    this.borderedPanel.Border = CalvaTro.UI.BorderType.ErrorBand;

                    this.lblComputerScannedValue.Text = String.Format(Resources.TotalEventSources, Ld.TotalComputersScanned.ToString());
                    this.lblCriticalSecurityValue.Text = String.Format(Resources.TotalCriticalEvents, Ld.TotalCriticalEvents.ToString());
                    this.lblNoiseEvents.Text = String.Format(Resources.TotalEvents, Ld.TotalNoiseEvents);
                    this.lblEventsProcValue.Text = String.Format(Resources.TotalEvents, Ld.TotalEvents.ToString());
                    //aggiornamento diritti
                    int rights = (int)Rights.DBAccess;




                    // The restricted policy is created for the current user's id and stored under
                    // the shared key that the monitor reads when the updateUserRights request at
                    // the end is handled.
                    Guid iduser = selmcrmi.Authentication.AuthenticationSettings.UserId;
                    CommonUtils.UserRightsPolicy user_rights_policy = new CommonUtils.UserRightsPolicy();

                    user_rights_policy.CreateUserRightsPolicy((Rights)rights, iduser);
                    this.framework.SetSharedObject("loginUserRightsPolicy", user_rights_policy);
                
            }
            else if (L.SuspectKey)
            {
                // Suspect key: same panel and statistics as the hacked case, but the user's rights
                // are left unchanged here.
                panelDataNagware.Visible = true;
                panelValidData.Visible = false;
                panelDataInvalid.Visible = false;
                this.borderedPanel.Size = new Size(this.borderedPanel.Size.Width, 360);

                // Counts down 30 days from the last valid date. For example, 12 days since
                // validation shows 18.
                this.lblEvalDaysValue.Text = String.Format(Resources.SuspectKeyDays, (30 - passedDays));

                if (disabled_machines_count > 0)
                    this.lblLicenseTypeValue.Text = String.Format(Resources.SuspectLicenseTypeFullDisable, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString(), disabled_machines_count.ToString());
                else
                    this.lblLicenseTypeValue.Text = String.Format(Resources.SuspectLicenseTypeFull, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString());

                this.lblLicenseValue.Text = L.LicenseKey.ToString();
                this.rchMessage.Text = Resources.MessageSuspectLic;
                this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.BuyNowMessage);
                this.rchMessage.SelectionFont = bold;
                this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.ClickHereString);
                this.rchMessage.SelectionFont = new Font(this.rchMessage.Font, FontStyle.Underline);
                this.rchMessage.SelectionColor = Color.RoyalBlue;
                this.selectionClickHereStart = this.rchMessage.SelectionStart;
                this.selectionClickHereEnd = this.rchMessage.SelectionStart + Resources.ClickHereString.Length;

                this.btnBuyNow.Visible = true;
                this.borderedPanel.Border = CalvaTro.UI.BorderType.ErrorBand;

                this.lblComputerScannedValue.Text = String.Format(Resources.TotalEventSources, Ld.TotalComputersScanned.ToString());
                this.lblCriticalSecurityValue.Text = String.Format(Resources.TotalCriticalEvents, Ld.TotalCriticalEvents.ToString());
                this.lblNoiseEvents.Text = String.Format(Resources.TotalEvents, Ld.TotalNoiseEvents);
                this.lblEventsProcValue.Text = String.Format(Resources.TotalEvents, Ld.TotalEvents.ToString());
            }
            else
            {
                // Not hacked and not suspect: the saved login policy is put back as the active
                // one, undoing any restriction a previous hacked-key refresh applied.
                CommonUtils.UserRightsPolicy user_rights_policy = (CommonUtils.UserRightsPolicy)this.framework.GetSharedObject("backup_loginUserRightsPolicy");

                //aggiornamento diritti
                this.framework.SetSharedObject("loginUserRightsPolicy", (CommonUtils.UserRightsPolicy)this.framework.GetSharedObject("backup_loginUserRightsPolicy"));
                //fine aggiornamento diritti

                if (Ld.IsLicensed == false)
                {
                    // Projected end date of the evaluation: today plus the days remaining. For
                    // example, 30 evaluation days with 27 passed gives today plus 3.
                    d = d.AddDays(-Ld.DaysPassed + Ld.EvaluationDays);
                    panelDataNagware.Visible = true;
                    panelValidData.Visible = false;
                    panelDataInvalid.Visible = false;
                    this.borderedPanel.Size = new Size(this.borderedPanel.Size.Width, 360);
                    // Running evaluation: shows days left, the end date, limits and a buy-now
                    // message with an informational border.
                    if (Ld.IsEval == true)//eval
                    {
                        // Days remaining is EvaluationDays minus DaysPassed, with the projected
                        // end date formatted as a short date.
                        this.lblEvalDaysValue.Text = String.Format(Resources.DaysRemAboutToExpire, (Ld.EvaluationDays - Ld.DaysPassed).ToString(), d.ToShortDateString());

                        if (disabled_machines_count > 0)
                            this.lblLicenseTypeValue.Text = String.Format(Resources.LicenseTypeDisable, Ld.EvaluationDays, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString(), disabled_machines_count.ToString());
                        else
                            this.lblLicenseTypeValue.Text = String.Format(Resources.LicenseType, Ld.EvaluationDays, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString(), disabled_machines_count.ToString());

                        this.lblLicenseValue.Text = L.LicenseKey.ToString();
                        this.rchMessage.Text = Resources.MessageLicExtAboutToExpire;
                        this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.BuyNowMessage);
                        this.rchMessage.SelectionFont = bold;
                        this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.ClickHereString);
                        this.rchMessage.SelectionFont = new Font(this.rchMessage.Font, FontStyle.Underline);
                        this.rchMessage.SelectionColor = Color.RoyalBlue;
                        this.selectionClickHereStart = this.rchMessage.SelectionStart;
                        this.selectionClickHereEnd = this.rchMessage.SelectionStart + Resources.ClickHereString.Length;

                        btnBuyNow.Visible = true;
                        borderedPanel.Border = CalvaTro.UI.BorderType.InfoBand;

                        this.lblComputerScannedValue.Text = String.Format(Resources.TotalEventSources, Ld.TotalComputersScanned.ToString());
                        this.lblCriticalSecurityValue.Text = String.Format(Resources.TotalCriticalEvents, Ld.TotalCriticalEvents.ToString());
                        this.lblNoiseEvents.Text = String.Format(Resources.TotalEvents, Ld.TotalNoiseEvents);
                        this.lblEventsProcValue.Text = String.Format(Resources.TotalEvents, Ld.TotalEvents.ToString());
                    }
                    else if (Ld.IsEvalExp == true)
                    {
                        // Expired evaluation: days remaining is shown as a fixed "0" and the
                        // border becomes an error band.
                        this.lblEvalDaysValue.Text = String.Format(Resources.DaysRemExpired, "0", d.ToShortDateString());

                        if (disabled_machines_count > 0)
                            this.lblLicenseTypeValue.Text = String.Format(Resources.LicenseTypeDisable, Ld.EvaluationDays, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString(), disabled_machines_count.ToString());
                        else
                            this.lblLicenseTypeValue.Text = String.Format(Resources.LicenseType, Ld.EvaluationDays, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString());

                        this.lblLicenseValue.Text = L.LicenseKey.ToString();
                        this.rchMessage.Text = Resources.MessageLicExtExpired;
                        this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.BuyNowMessage);
                        this.rchMessage.SelectionFont = bold;
                        this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.ClickHereString);
                        this.rchMessage.SelectionFont = new Font(this.rchMessage.Font, FontStyle.Underline);
                        this.rchMessage.SelectionColor = Color.RoyalBlue;
                        this.selectionClickHereStart = this.rchMessage.SelectionStart;
                        this.selectionClickHereEnd = this.rchMessage.SelectionStart + Resources.ClickHereString.Length;

                        btnBuyNow.Visible = true;
                        borderedPanel.Border = CalvaTro.UI.BorderType.ErrorBand;

                        this.lblComputerScannedValue.Text = String.Format(Resources.TotalEventSources, Ld.TotalComputersScanned.ToString());
                        this.lblCriticalSecurityValue.Text = String.Format(Resources.TotalCriticalEvents, Ld.TotalCriticalEvents.ToString());
                        this.lblNoiseEvents.Text = String.Format(Resources.TotalEvents, Ld.TotalNoiseEvents);
                        this.lblEventsProcValue.Text = String.Format(Resources.TotalEvents, Ld.TotalEvents.ToString());

                    }
                    else if (Ld.IsResell == true)//reseller
                    {
                        // Reseller evaluation: same countdown as the evaluation case, but the
                        // buy-now button is hidden and the nearest-reseller link is shown instead.
                        this.lblEvalDaysValue.Text = String.Format(Resources.DaysRemAboutToExpire, (Ld.EvaluationDays - Ld.DaysPassed).ToString(), d.ToShortDateString());

                        if (disabled_machines_count > 0)
                            this.lblLicenseTypeValue.Text = String.Format(Resources.LicenseTypeDisable, Ld.EvaluationDays, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString(), disabled_machines_count.ToString());
                        else
                            this.lblLicenseTypeValue.Text = String.Format(Resources.LicenseType, Ld.EvaluationDays, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString());

                        this.lblLicenseValue.Text = L.LicenseKey.ToString();
                        this.rchMessage.Text = Resources.MessageResellerAboutToExpire;
                        // The phrase is searched for in lower case (invariant culture) because the
                        // reseller message text is matched that way. The stored range length still
                        // uses the original phrase length.
                        this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.ClickHereString.ToLower(System.Globalization.CultureInfo.InvariantCulture));
                        this.rchMessage.SelectionFont = new Font(this.rchMessage.Font, FontStyle.Underline);
                        this.rchMessage.SelectionColor = Color.RoyalBlue;
                        this.selectionClickHereStart = this.rchMessage.SelectionStart;
                        this.selectionClickHereEnd = this.rchMessage.SelectionStart + Resources.ClickHereString.Length;

                        btnBuyNow.Visible = false;
                        borderedPanel.Border = CalvaTro.UI.BorderType.InfoBand;
                        linkResellerAboutToExpire.Visible = true;

                        this.lblComputerScannedValue.Text = String.Format(Resources.TotalEventSources, Ld.TotalComputersScanned.ToString());
                        this.lblCriticalSecurityValue.Text = String.Format(Resources.TotalCriticalEvents, Ld.TotalCriticalEvents.ToString());
                        this.lblNoiseEvents.Text = String.Format(Resources.TotalEvents, Ld.TotalNoiseEvents);
                        this.lblEventsProcValue.Text = String.Format(Resources.TotalEvents, Ld.TotalEvents.ToString());
                    }
                    else if (Ld.IsResellExp == true)
                    {
                        // Expired reseller evaluation: error border, no buy-now button, and the
                        // reseller link is visible once this branch finishes.
                        this.lblEvalDaysValue.Text = String.Format(Resources.DaysRemExpired, "0", d.ToShortDateString());
                        if (disabled_machines_count > 0)
                            this.lblLicenseTypeValue.Text = String.Format(Resources.LicenseTypeDisable, Ld.EvaluationDays, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString(), disabled_machines_count.ToString());
                        else
                            this.lblLicenseTypeValue.Text = String.Format(Resources.LicenseType, Ld.EvaluationDays, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString());
                        this.lblLicenseValue.Text = L.LicenseKey.ToString();
                        this.rchMessage.Text = Resources.MessageResellerExpired;

                        this.rchMessage.SelectionStart = this.rchMessage.Find(Resources.ClickHereString.ToString());
                        this.rchMessage.SelectionFont = new Font(this.rchMessage.Font, FontStyle.Underline);
                        this.rchMessage.SelectionColor = Color.RoyalBlue;
                        this.selectionClickHereStart = this.rchMessage.SelectionStart;
                        this.selectionClickHereEnd = this.rchMessage.SelectionStart + Resources.ClickHereString.Length;

                        btnBuyNow.Visible = false;
                        this.linkResellerExpired.Visible = false;
                        borderedPanel.Border = CalvaTro.UI.BorderType.ErrorBand;

                        this.lblComputerScannedValue.Text = String.Format(Resources.TotalEventSources, Ld.TotalComputersScanned.ToString());
                        this.lblCriticalSecurityValue.Text = String.Format(Resources.TotalCriticalEvents, Ld.TotalCriticalEvents.ToString());
                        this.lblNoiseEvents.Text = String.Format(Resources.TotalEvents, Ld.TotalNoiseEvents);
                        this.lblEventsProcValue.Text = String.Format(Resources.TotalEvents, Ld.TotalEvents.ToString());


                        linkResellerExpired.Visible = true;
                    }
                    else if (Ld.IsInvalid == true)
                    {
                        // Invalid key: switches to the invalid panel, which is 350 high and has
                        // its own message box, while still filling the hidden evaluation labels.
                        panelDataNagware.Visible = false;
                        panelValidData.Visible = false;
                        panelDataInvalid.Visible = true;
                        this.borderedPanel.Size = new Size(this.borderedPanel.Size.Width, 350);

                        this.borderedPanel.Border = CalvaTro.UI.BorderType.ErrorBand;

                        this.lblLicenseKeyInvalidValue.Text = L.LicenseKey.ToString();
                        this.lblLicenseTypeInvalidValue.Text = Resources.InvalidKey;
                        // The message resource takes two line breaks as format arguments. Four
                        // phrases are then styled in order: note, buy now and update key in bold,
                        // and "click here" as a blue underlined link.
                        rchMessageInvalid.Text = String.Format(Resources.MessageInvalidLicKey, Environment.NewLine, Environment.NewLine);
                        this.rchMessageInvalid.SelectionStart = this.rchMessageInvalid.Find(Resources.NoteString);
                        this.rchMessageInvalid.SelectionFont = bold;

                        this.rchMessageInvalid.SelectionStart = this.rchMessageInvalid.Find(Resources.BuyNowMessage);
                        this.rchMessageInvalid.SelectionFont = bold;

                        this.rchMessageInvalid.SelectionStart = this.rchMessageInvalid.Find(Resources.UpdateKeyMessage);
                        this.rchMessageInvalid.SelectionFont = bold;

                        this.rchMessageInvalid.SelectionStart = this.rchMessageInvalid.Find(Resources.ClickHereString);
                        this.rchMessageInvalid.SelectionFont = new Font(this.rchMessageInvalid.Font, FontStyle.Underline);
                        this.rchMessageInvalid.SelectionColor = Color.RoyalBlue;
                        // The range is stored from rchMessageInvalid here, so its mouse handlers
                        // open the registration link for the phrase formatted in this box.
                        this.selectionClickHereStart = this.rchMessageInvalid.SelectionStart;
                        this.selectionClickHereEnd = this.rchMessageInvalid.SelectionStart + Resources.ClickHereString.Length;

                        this.lblEvalDaysValue.Visible = false;
                        this.lblLicenseTypeValue.Text = Resources.InvalidLicense;
                        this.lblLicenseValue.Text = Resources.NoLicenseKey;

                        this.lblComputerScannedValue.Text = String.Format(Resources.TotalEventSources, Ld.TotalComputersScanned.ToString());
                        this.lblCriticalSecurityValue.Text = String.Format(Resources.TotalCriticalEvents, Ld.TotalCriticalEvents.ToString());
                        this.lblNoiseEvents.Text = String.Format(Resources.TotalEvents, Ld.TotalNoiseEvents);
                        this.lblEventsProcValue.Text = String.Format(Resources.TotalEvents, Ld.TotalEvents.ToString());

                    }
                }
                else
                {//LICENSED
                    // Licensed: shows the compact valid-data panel with a standard border, the
                    // licensed status and server and workstation limits.
                    panelDataNagware.Visible = false;
                    panelValidData.Visible = true;
                    panelDataInvalid.Visible = false;
                    this.borderedPanel.Size = new Size(this.borderedPanel.Size.Width, 275);

                    this.borderedPanel.Border = CalvaTro.UI.BorderType.Standard;

                    this.lblProductStatus.Text = Resources.VersionLicensed;
                    if (disabled_machines_count > 0)
                        this.lblComputersLimit.Text = String.Format(Resources.LicenseTypeFullDisable, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString(), disabled_machines_count.ToString());
                    else
                        this.lblComputersLimit.Text = String.Format(Resources.LicenseTypeFull, licenseValidator.ServersAllowed.ToString(), machines_in_use_servers.ToString(), licenseValidator.WorkstationsAllowed.ToString(), machines_in_use_workstation.ToString());
                    // Database operations read as enabled only when the key is valid, not expired,
                    // and includes the connector.
                    this.lblDbOperations.Text = (licenseValidator.IsValid && !licenseValidator.IsExpired &&
                        licenseValidator.HasConnector) ? Resources.Enabled : Resources.Disabled;
                }
            }

            // Places the computer list 10 pixels below the bordered panel, whose height changed
            // above (275, 350 or 360).
            this.pnlCompList.Location = new Point(this.pnlCompList.Location.X, this.borderedPanel.Location.Y + this.borderedPanel.Size.Height + 10);

            // The details container tracks the panel height plus a 10-pixel margin. For example,
            // 275 becomes 285.
            this.pnlLicenseDetails.Size = new System.Drawing.Size(this.pnlLicenseDetails.Size.Width, this.borderedPanel.Size.Height + 10);


            // Invalidate(true) repaints child controls as well, so panels switched on or off above
            // are redrawn.
            pnlLicenseDetails.Invalidate(true);

            pnlCompList.Invalidate(true);

            //aggiornamento diritti
            this.Framework.SendRequest("idGeneral", "idMonitor", "updateUserRights", false, null);
        }
        /// <summary>
        /// Opens the help file at a numeric topic id, or passes the string to Help.ShowHelp as a
        /// keyword when it is not an integer. For example, "1200" opens topic 1200.
        /// </summary>
        private void LaunchHelp(string topicId)
        {
            bool isInt = true;

            try
            {
                // Used only as a numeric test. A value that Convert cannot parse (a null string
                // converts to 0 and counts as numeric) clears isInt.
                Convert.ToInt32(topicId);
            }
            catch
            {
                isInt = false;
            }

            if (isInt)
                Help.ShowHelp(this, helpFile, HelpNavigator.TopicId, topicId);
            else
                Help.ShowHelp(this, helpFile, topicId);
        }
        /// <summary>
        /// Loads the help file path, the licensing topic id and the knowledge-base link from the
        /// help-topics XML in the data folder. Any load or parse error is logged, and the fields
        /// keep their previous values.
        /// </summary>
        private void LoadHelpTopics()
        {
            selmcrmi.GlobalConfig oGlobalConfig = new selmcrmi.GlobalConfig();

            string sHelpFileName = oGlobalConfig.DataFolder + @"\toolcfg_helpTopics.xml";

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the XML are not fetched while
            // loading.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(sHelpFileName);

                // A missing HelpFile node yields "", so helpFile becomes just the home folder
                // path.
                helpFile = oGlobalConfig.HomeFolder + GetHelpTopicValue(xmlDoc, "HelpFile");
                helpTopicGeneral = GetHelpTopicValue(xmlDoc, "LicensingTopicId");
                linkKbase = GetHelpTopicValue(xmlDoc, "KbaseInvalidKey");

                xmlDoc = null;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }
        /// <summary>
        /// Returns the inner text of /HelpTopics/&lt;name&gt;, or "" when the node is absent, so
        /// callers never receive null from this method.
        /// </summary>
        private string GetHelpTopicValue(XmlDocument xmlDoc, string name)
        {
            XmlNode node = xmlDoc.SelectSingleNode("/HelpTopics/" + name);
            if (node != null)
                return node.InnerText;
            else
                return "";
        }

        /// <summary>
        /// Opens the key dialog and, when the user confirms and the dialog was editable, records
        /// the change, notifies the licensing server, marks the key as changed, asks the computers
        /// page to refresh, and redraws this page.
        /// </summary>
        public void EditLicense()
        {
            DEditLicenseKey dlg = new DEditLicenseKey(this.framework);

            Licensing L = new Licensing(); //get client machine licensing information
            // A hacked or suspect key keeps the dialog editable even when the page is read-only.
            // For example, IsReadOnly true with SuspectKey true gives false.
            dlg.IsReadOnly = this.IsReadOnly && (!L.HackedKey && !L.SuspectKey);

            // Captured before the dialog runs, so the audit entry and CallHome both receive the
            // key that was replaced.
            string lickeystring = L.LicenseKey;
            if (dlg.ShowDialog() == DialogResult.OK && !dlg.IsReadOnly)
            {
                AuditOperation.LogInfo("Licensing : Change license key", lickeystring);

                // Check type 4 marks a license key change when the request is built from the
                // refreshed license data.
                CallHome(4, lickeystring);

                this.updateLicenseBand = true;
                // Forces the next list build to use a new ComputersManager, because the new key
                // can change which machines are licensed.
                this.IsKeyChanged = true;

                this.Framework.SendRequest("idGeneral", "idComputers", "refreshRightview", false, null);

                RefreshData();
            }
        }

        public void LicenceExpired()
        {
            // Shows an error band with the evaluation-expired text. Clicking it opens the same
            // license context menu as the other notes.
            Framework.ShowBottomNoteBar(Resources.EvaluationExpiredWarning, BottomNoteType.ErrorBand, new System.EventHandler(this.OnBottomNoteClick));
        }

        /// <summary>
        /// Maps an operation code to the bottom note text and band type and to the visible context
        /// menu entries. Codes 1, 2 and 5 say "about to expire" with the day count; 3, 4 and 6 say
        /// expired; 7 says invalid. Extend appears only for 1 and 3, Buy Now is hidden for 5 and 6,
        /// and the reseller entry appears for 5, 6 and 7. Any other code changes nothing.
        /// </summary>
        public void ShowLicenseWarning(int operation, int days)
        {
            switch (operation)
            {
                case 1:
                    this.Framework.ShowBottomNoteBar(string.Format(Resources.BottomNoteAboutToExpire, days.ToString()), BottomNoteType.InformationBand, new System.EventHandler(this.OnBottomNoteClick));
                    this.toolStripExtend.Visible = true;
                    this.toolStripBuyNow.Visible = true;
                    this.visitWwwgficomForMoreInformationToolStripMenuItem.Visible = false;
                    break;
                case 2:
                    this.Framework.ShowBottomNoteBar(string.Format(Resources.BottomNoteAboutToExpire, days.ToString()), BottomNoteType.InformationBand, new System.EventHandler(this.OnBottomNoteClick));
                    this.toolStripExtend.Visible = false;
                    this.toolStripBuyNow.Visible = true;
                    this.visitWwwgficomForMoreInformationToolStripMenuItem.Visible = false;
                    break;
                case 3:
                    this.Framework.ShowBottomNoteBar(Resources.BottomNoteExpired, BottomNoteType.ErrorBand, new System.EventHandler(this.OnBottomNoteClick));
                    this.toolStripExtend.Visible = true;
                    this.toolStripBuyNow.Visible = true;
                    this.visitWwwgficomForMoreInformationToolStripMenuItem.Visible = false;
                    break;
                case 4:
                    this.Framework.ShowBottomNoteBar(Resources.BottomNoteExpired, BottomNoteType.ErrorBand, new System.EventHandler(this.OnBottomNoteClick));
                    this.toolStripExtend.Visible = false;
                    this.toolStripBuyNow.Visible = true;
                    this.visitWwwgficomForMoreInformationToolStripMenuItem.Visible = false;
                    break;
                case 5:
                    this.Framework.ShowBottomNoteBar(string.Format(Resources.BottomNoteAboutToExpire, days.ToString()), BottomNoteType.InformationBand, new System.EventHandler(this.OnBottomNoteClick));
                    this.toolStripExtend.Visible = false;
                    this.toolStripBuyNow.Visible = false;
                    this.visitWwwgficomForMoreInformationToolStripMenuItem.Visible = true;
                    break;
                case 6:
                    this.Framework.ShowBottomNoteBar(Resources.BottomNoteExpired, BottomNoteType.ErrorBand, new System.EventHandler(this.OnBottomNoteClick));
                    this.toolStripExtend.Visible = false;
                    this.toolStripBuyNow.Visible = false;
                    this.visitWwwgficomForMoreInformationToolStripMenuItem.Visible = true;
                    break;
                case 7:
                    this.Framework.ShowBottomNoteBar(Resources.BottomNoteInvalid, BottomNoteType.ErrorBand, new System.EventHandler(this.OnBottomNoteClick));
                    this.toolStripExtend.Visible = false;
                    this.toolStripBuyNow.Visible = true;
                    this.visitWwwgficomForMoreInformationToolStripMenuItem.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Sends a notification request carrying the check type, a license category and days
        /// passed. Category 1 covers running evaluation, short evaluation or reseller periods; 2
        /// covers expired or invalid states. Otherwise it sends 0 with days passed as -1.
        /// </summary>
        private void CallHome(int checktype, string oldLicense)
        {
            LicenseData data = StaticFunctions.GetLicenseData();

            int licenseType = 0;
            int daysPassed = -1;

            // The running states are tested first, so data flagged both running and expired
            // reports category 1.
            if (data.IsEval || data.IsShortEval || data.IsResell)
            {
                licenseType = 1;
                daysPassed = data.DaysPassed;
            }
            else if (data.IsEvalExp || data.IsShortEvalExp || data.IsResellExp || data.IsInvalid)
            {
                licenseType = 2;
                daysPassed = data.DaysPassed;
            }

            StaticFunctions.MakeRequest(checktype, licenseType, daysPassed, oldLicense);
        }

        /// <summary>
        /// Opens the knowledge-base link, loading the help topics first if needed. Any failure,
        /// including a missing link, is swallowed so the click does nothing.
        /// </summary>
        public void LaunchKBaseArticle()
        {
            try
            {
                if (this.linkKbase == null)
                    LoadHelpTopics();

                System.Diagnostics.Process.Start(this.linkKbase);
            }
            catch { }
        }
        #endregion
        #region Events

        private void linkEditLicenseKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditLicense();
        }

        /// <summary>
        /// Every bottom note registered by this page routes here and pops the license context menu
        /// at the mouse position.
        /// </summary>
        void OnBottomNoteClick(object sender, EventArgs e)
        {
            menuLicenseExpired.Show(Cursor.Position.X, Cursor.Position.Y);
        }

        private void enterLicenseKeyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Routes a selection request to the general page with the "updateLic" argument.
            Framework.SendRequest("idGeneral", "idGeneral", "select", true, "updateLic");
        }

        private void visitWwwgficomForMoreInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_Resellers);
        }

        private void toolStripBuyNow_Click(object sender, EventArgs e)
        {
            // Check type 5 records a purchase click before the browser opens the purchase URL.
            // CreateURL(false) builds the buy link and CreateURL(true) builds the extend link.
            CallHome(5, "");
            System.Diagnostics.Process.Start(StaticFunctions.CreateURL(false));
        }

        private void toolStripExtend_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(StaticFunctions.CreateURL(true));
        }
        #endregion

        #region Licensing Data
        private void linkEditLicenseKeyEval_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditLicense();
        }

        private void linkEditLicenseKeyInvalid_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditLicense();
        }

        private void linkResellerExpired_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_Resellers);
        }

        private void linkResellerAboutToExpire_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_Resellers);
        }

        private void btnExtendEval_Click(object sender, EventArgs e)
        {
            AuditOperation.LogInfo("Licensing : Extend Eval clicked");
            System.Diagnostics.Process.Start(StaticFunctions.CreateURL(true));
        }

        private void btnBuyNow_Click(object sender, EventArgs e)
        {
            // Same as the context menu Buy Now entry, with an added audit entry.
            CallHome(5, "");
            AuditOperation.LogInfo("Licensing : Buy now clicked");
            System.Diagnostics.Process.Start(StaticFunctions.CreateURL(false));
        }
        #endregion

        #region QL
        private void qsdMinimizedButton_buttonClick(object sender, EventArgs e)
        {
            this.Framework.SendRequest("idGeneral", "idComputers", "select", false, "initWizard");
        }
        #endregion

        private void headerPanelBorder_ShowQLConsoleClick(object sender, EventArgs e)
        {
            this.Framework.SendRequest("idGeneral", "idComputers", "select", false, "initWizard");
        }

        private void headerPanelBorder_ShowHelpClick(object sender, EventArgs e)
        {
            try
            {
                if (this.helpTopicGeneral == null)
                    LoadHelpTopics();
                LaunchHelp(this.helpTopicGeneral);
            }
            catch { }
        }

        private void lnkEditLicenseKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditLicense();
        }

        /// <summary>
        /// Switches to a hand cursor only while the pointer is over the stored "click here" range.
        /// GetCharIndexFromPosition returns the nearest character index.
        /// </summary>
        private void rchMessage_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.selectionClickHereStart == 0)
                return;

            int index = rchMessage.GetCharIndexFromPosition(e.Location);

            if ((this.selectionClickHereStart <= index) && (index <= this.selectionClickHereEnd))
            {
                rchMessage.Cursor = Cursors.Hand;
            }
            else
            {
                rchMessage.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// A click inside the link range opens the key editor, then clears the selection so the
        /// formatted phrase does not stay highlighted.
        /// </summary>
        private void rchMessage_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.selectionClickHereStart == 0)
                return;

            int index = rchMessage.GetCharIndexFromPosition(e.Location);

            if ((this.selectionClickHereStart <= index) && (index <= this.selectionClickHereEnd))
            {
                EditLicense();
                this.rchMessage.SelectionStart = 0;
                this.rchMessage.SelectionLength = 0;
            }
        }


        /// <summary>
        /// In the invalid-key message, the link range opens the registration page instead of the
        /// key editor.
        /// </summary>
        private void rchMessageInvalid_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.selectionClickHereStart == 0)
                return;

            int index = rchMessageInvalid.GetCharIndexFromPosition(e.Location);

            if ((this.selectionClickHereStart <= index) && (index <= this.selectionClickHereEnd))
            {
                System.Diagnostics.Process.Start(NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_Register);
                this.rchMessageInvalid.SelectionStart = 0;
                this.rchMessageInvalid.SelectionLength = 0;
            }
        }

        private void rchMessageInvalid_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.selectionClickHereStart == 0)
                return;

            int index = rchMessageInvalid.GetCharIndexFromPosition(e.Location);

            if ((this.selectionClickHereStart <= index) && (index <= this.selectionClickHereEnd))
            {
                rchMessageInvalid.Cursor = Cursors.Hand;
            }
            else
            {
                rchMessageInvalid.Cursor = Cursors.Default;
            }
        }


        #region New Controls Events

        private void lnkInvalidKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LaunchKBaseArticle();
        }

        private void toolStripInvalidLicense_Click(object sender, EventArgs e)
        {
            LaunchKBaseArticle();
        }

        /// <summary>
        /// Toggles the computer list. When showing it, the list is rebuilt in the background only
        /// if no cached rows exist and the worker is idle. When hiding it, the cache is kept.
        /// </summary>
        private void lnkShowDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.pnlCompList.Visible == false)
            {
                this.pnlCompList.Visible = !this.pnlCompList.Visible;

                //fill computer list
                if (this.computersList == null && !this.backgroundWorkerFillComputers.IsBusy)
                {
                    this.UseWaitCursor = true;
                    // Zero items while rebuilding keeps the virtual list from requesting rows from
                    // a list being replaced. RunWorkerCompleted sets the real size.
                    this.lvComputers.VirtualListSize = 0;
                    this.backgroundWorkerFillComputers.RunWorkerAsync();
                }

                this.lnkShowDetails.Text = Resources.HideDetailsString;
            }
            else
            {
                this.pnlCompList.Visible = !this.pnlCompList.Visible;

                this.lnkShowDetails.Text = Resources.ShowDetailsString;
            }
        }

        /// <summary>
        /// Runs on the worker thread. It builds one row per monitored computer, then one row per
        /// SQL audit server that is not also a computer. Every row has item text plus exactly 9
        /// subitems matching the 10 list columns: group, licensing status, OS type, Windows logs,
        /// text logs, syslog, SNMP traps, SQL audit, audit. CompareComputers indexes these by
        /// position.
        /// </summary>
        void BuildComputerList()
        {
            // Disabled machines and workstations set isWorkstation, and every column after Windows
            // logs then reads "No" regardless of their settings.
            bool isWorkstation = false;
            bool hasInheritedSetting = false;

            if (this.crmiComputers == null)
                this.crmiComputers = new ComputersManager();

            if (IsKeyChanged)
            {
                this.crmiComputers = new ComputersManager();
                IsKeyChanged = false;
            }
            ListViewItem item = null;
            
            this.sqlAuditSettings = selmcrmi.SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();

            // Assigns a new list before filling it. The view only reads it after completion sets
            // VirtualListSize.
            this.computersList = new List<ListViewItem>();

            foreach (ComputerInfo ci in crmiComputers.GetAllComputers())
            {
                isWorkstation = false;

                item = new ListViewItem();
                item.Text = ci.Name;
                item.SubItems.Add(crmiComputers.GetGroup(ci.GroupId).Name);

                ComputerGroupInfo gi = crmiComputers.GetGroup(ci.GroupId);

                // Keeps the low 16 bits of the functional type. For example, 0x10002 gives 2, a
                // workstation.
                int machine_type = ci.MachineFunctionalType % 65536;

                // Licensing status column: disabled machines first, then a functional type of
                // server, then the computer's own server flag, and otherwise the group's flag with
                // an "inherit" suffix.
                if (selmcrmi.ServiceState.ComputersInfo.GetIsDisabled(ci.Id))
                {
                    item.SubItems.Add(Resources.NotLicensed);
                    item.ImageIndex = 5;
                    isWorkstation = true;
                }
                else if (machine_type == WIN_OS_SERVER)
                {
                    item.ImageIndex = 4;
                    item.SubItems.Add(Resources.ServerString);

                }
                else if (!ci.InheritIsServer)
                {
                    if (ci.IsServer)
                    {
                        item.ImageIndex = 4;
                        item.SubItems.Add(Resources.ServerString);
                    }
                    else
                    {
                        isWorkstation = true;
                        item.ImageIndex = 2;
                        item.SubItems.Add(Resources.WksString);
                    }
                }
                else
                {
                    if (gi.IsServer)
                    {
                        item.ImageIndex = 4;
                        item.SubItems.Add(String.Format("{0}({1})", Resources.ServerString, Resources.InheritString));
                    }
                    else
                    {
                        isWorkstation = true;
                        item.ImageIndex = 2;
                        item.SubItems.Add(String.Format("{0}({1})", Resources.WksString, Resources.InheritString));
                    }
                }

                machine_type = ci.MachineFunctionalType % 65536;

                // OS type column from the same masked value. Codes outside the five constants show
                // as not available.
                switch (machine_type)
                {
                    case UNKNOWN_OS:
                        item.SubItems.Add(Resources.NA);
                        break;
                    case WIN_OS_SERVER:
                        item.SubItems.Add(Resources.ServerString);
                        break;
                    case WIN_OS_WORKSTATION:
                        item.SubItems.Add(Resources.WksString);
                        break;
                    case NON_WIN_OS:
                        item.SubItems.Add(Resources.NAString);
                        break;
                    case DEFAULT_SERVER:
                        item.SubItems.Add(Resources.ServerString);
                        break;
                    default:
                        item.SubItems.Add(Resources.NA);
                        break;
                }

                //window event logs
                if (!ci.WindowsEventsInheritSettings)
                {
                    if (ci.WindowsEventsLogs != null && ci.WindowsEventsLogs.Count != 0)
                    {
                        item.SubItems.Add(Resources.YesString);
                    }
                    else
                    {
                        item.SubItems.Add(Resources.NoString);
                    }
                }
                else
                {
                    hasInheritedSetting = this.GetSettingsFromGroup(ci, (int)MonitoringConsoleItemType.WindowsEventLogs);
                    if (hasInheritedSetting)
                    {
                        item.SubItems.Add(Resources.YesString);
                    }
                    else
                    {
                        item.SubItems.Add(Resources.NoString);
                    }
                }

                if (isWorkstation)//no text for those few wm
                {                    
                     item.SubItems.Add(Resources.NoString); 
                }
                else
                {
                    //w3c fw
                    if (!ci.W3CInheritSettings)
                    {
                        if (ci.W3CFolders != null && ci.W3CFolders.Count != 0)
                        {
                            item.SubItems.Add(Resources.YesString);

                        }
                        else
                        {
                            item.SubItems.Add(Resources.NoString);
                        }
                    }
                    else
                    {
                        hasInheritedSetting = this.GetSettingsFromGroup(ci, (int)MonitoringConsoleItemType.W3CLogs);
                        if (hasInheritedSetting)
                        {
                            item.SubItems.Add(Resources.YesString);

                        }
                        else
                        {
                            item.SubItems.Add(Resources.NoString);
                        }
                    }

                }

                if (isWorkstation)
                {
                    item.SubItems.Add(Resources.NoString);
                }
                else
                {
                    //syslog fw
                    if (!ci.SyslogInheritSettings)
                    {
                        if (ci.SyslogProcessEvents)
                        {
                            item.SubItems.Add(Resources.YesString);
                        }
                        else
                        {
                            item.SubItems.Add(Resources.NoString);
                        }
                    }
                    else
                    {
                        hasInheritedSetting = this.GetSettingsFromGroup(ci, (int)MonitoringConsoleItemType.Syslog);
                        if (hasInheritedSetting)
                        {
                            item.SubItems.Add(Resources.YesString);
                        }
                        else
                        {
                            item.SubItems.Add(Resources.NoString);
                        }
                    }
                }

                
                if (isWorkstation)
                {
                    item.SubItems.Add(Resources.NoString);
                }
                else
                {
                   
                //snmp traps fw
                    if (!ci.SNMPTrapsInheritSettings)
                    {
                        if (ci.SNMPTrapsProcessEvents)
                        {
                            item.SubItems.Add(Resources.YesString);
                        }
                        else
                        {
                            item.SubItems.Add(Resources.NoString);
                        }
                    }
                    else
                    {
                        hasInheritedSetting = this.GetSettingsFromGroup(ci, (int)MonitoringConsoleItemType.SnmpTraps);
                        if (hasInheritedSetting)
                        {
                            item.SubItems.Add(Resources.YesString);
                        }
                        else
                        {
                            item.SubItems.Add(Resources.NoString);
                        }
                    }
                }

                if (isWorkstation)
                {
                    item.SubItems.Add(Resources.NoString);
                }
                else
                {
                    //sql fw
                    if (this.sqlAuditSettings.LookupServerByName(ci.Name) != null ||
                        this.sqlAuditSettings.LookupServerStartingWith(ci.Name + @"\") != null)
                    {
                        item.SubItems.Add(Resources.YesString);
                    }
                    else
                    {
                        item.SubItems.Add(Resources.NoString);
                    }
                }

                if (isWorkstation)
                {
                    item.SubItems.Add(Resources.NoString);
                }
                else
                {
                    //!AUDIT
                    if (ci.InheritChecks == false)
                    {
                        if (ci.ChecksEnabled == true)
                        {
                            item.SubItems.Add(Resources.YesString);
                        }
                        else
                        {
                            item.SubItems.Add(Resources.NoString);
                        }

                    }
                    else
                    {
                        bool hasInheritedChecks = this.GetSettingsFromGroup(ci,(int) MonitoringConsoleItemType.Checks);
                        if (hasInheritedChecks)
                        {
                            item.SubItems.Add(Resources.YesString);

                        }
                        else
                        {
                            item.SubItems.Add(Resources.NoString);
                        }

                    }
                }
                this.computersList.Add(item);
            }

            // Adds audit-only SQL servers that are not monitored computers. Type 0 uses image 3
            // and other types use image 6. Disabled ones use image 5 and a not-licensed status.
            foreach (SQLGroupInfo sg in this.sqlAuditSettings.Groups)
            {
                foreach (SQLServerInfo ssi in sg.Servers)
                {
                    if (this.crmiComputers.GetComputerByName(ssi.Name) == null)
                    {
                        //licensed
                        if (!selmcrmi.ServiceState.ComputersInfo.GetIsDisabled(ssi.Id))
                        {
                            item = new ListViewItem();
                            if (sg.SqlServerType == 0)
                            {
                                item.ImageIndex = 3;

                            }
                            else
                            {
                                item.ImageIndex = 6;
                            }
                            item.Text = ssi.Name;                            
                            item.SubItems.Add(sg.Name);
                            item.SubItems.Add(Resources.ServerString);
                            item.SubItems.Add(Resources.ServerString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.YesString);
                            item.SubItems.Add(Resources.NA);
                        }
                        else
                        {
                            item = new ListViewItem();
                            item.ImageIndex = 5;
                            
                            item.Text = ssi.Name;
                            item.SubItems.Add(sg.Name);
                            item.SubItems.Add(Resources.NotLicensed);
                            item.SubItems.Add(Resources.ServerString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.NoString);
                            item.SubItems.Add(Resources.NA);
                        }
                        this.computersList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the computer's group and reports whether that group enables the given
        /// monitoring item: a nonempty log or folder list, or a set process or checks flag. Unknown
        /// item types return false.
        /// </summary>
        bool GetSettingsFromGroup(ComputerInfo comp, int itemType)
        {
            bool returnValue = false;
            ComputerGroupInfo groupInfo = crmiComputers.GetGroup(comp.GroupId);
                        
            switch (itemType)
            {
                case (int)MonitoringConsoleItemType.WindowsEventLogs:
                    if (groupInfo.WindowsEventsLogs != null && groupInfo.WindowsEventsLogs.Count != 0)
                    {
                        returnValue = true;
                    }
                    break;
                case (int)MonitoringConsoleItemType.W3CLogs:
                    if (groupInfo.W3CFolders != null && groupInfo.W3CFolders.Count != 0)
                    {
                        returnValue = true;
                    }
                    break;
                case (int)MonitoringConsoleItemType.Syslog:
                    if (groupInfo.SyslogProcessEvents == true)
                    {
                        returnValue = true;
                    }
                    break;
                case (int)MonitoringConsoleItemType.SnmpTraps:
                    if (groupInfo.SNMPTrapsProcessEvents == true)
                    {
                        returnValue = true;
                    }
                    break;
                case (int)MonitoringConsoleItemType.Checks:
                    if (groupInfo.ChecksEnabled == true)
                    {
                        returnValue = true;
                    }
                    break;
            }
            return returnValue;
        }

        private void backgroundWorkerFillComputers_DoWork(object sender, DoWorkEventArgs e)
        {
            BuildComputerList();
        }

        /// <summary>
        /// Runs after the worker finishes. It updates the server and workstation summary and sets
        /// the virtual size to the row count, which makes the ListView start requesting rows.
        /// </summary>
        private void backgroundWorkerFillComputers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.UseWaitCursor = false;
            this.lblStatusNoServ.Text = String.Format(Resources.StatusServersString, ComputerTypes.ServersCount.ToString(), ComputerTypes.WorkstationsCount.ToString());
            this.lvComputers.VirtualListSize = this.computersList.Count;
            this.lvComputers.Focus();
        }

        /// <summary>
        /// Virtual mode: rows are served straight from the cached list by index, so sorting that
        /// list changes the displayed order after a refresh.
        /// </summary>
        private void lvComputers_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = new ListViewItem();
            e.Item = this.computersList[e.ItemIndex];
        }

        #endregion

        /// <summary>
        /// Hides the list and drops the cache, so the next "Show details" rebuilds from current
        /// data. All three link captions go back to "Show details".
        /// </summary>
        private void LicensingPage_Leave(object sender, EventArgs e)
        {
            this.pnlCompList.Visible = false;
            this.computersList = null;
            lnkLabelShowDetailsEval.Text = Resources.ShowDetailsString;
            lnkLabelShowDetailsInvalid.Text = Resources.ShowDetailsString;
            lnkShowDetails.Text = Resources.ShowDetailsString;
        }

        private void lnkLabelShowDetailsEval_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.pnlCompList.Visible == false)
            {
                this.pnlCompList.Visible = !this.pnlCompList.Visible;

                //fill computer list
                if (this.computersList == null || this.IsKeyChanged)
                {
                    if (!backgroundWorkerFillComputers.IsBusy)
                    {
                        this.UseWaitCursor = true;
                        this.lvComputers.VirtualListSize = 0;
                        backgroundWorkerFillComputers.RunWorkerAsync();
                    }
                }

                this.lnkLabelShowDetailsEval.Text = Resources.HideDetailsString;
            }
            else
            {
                this.pnlCompList.Visible = !this.pnlCompList.Visible;

                this.lnkLabelShowDetailsEval.Text = Resources.ShowDetailsString;
            }
        }

        private void lnkLabelShowDetailsInvalid_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.pnlCompList.Visible == false)
            {
                this.pnlCompList.Visible = !this.pnlCompList.Visible;

                //fill computer list
                if (this.computersList == null && !backgroundWorkerFillComputers.IsBusy)
                {
                    this.UseWaitCursor = true;
                    this.lvComputers.VirtualListSize = 0;
                    backgroundWorkerFillComputers.RunWorkerAsync();
                }

                this.lnkLabelShowDetailsInvalid.Text = Resources.HideDetailsString;
            }
            else
            {
                this.pnlCompList.Visible = !this.pnlCompList.Visible;

                this.lnkLabelShowDetailsInvalid.Text = Resources.ShowDetailsString;
            }
        }

        #region Sort Computers
        /// <summary>
        /// Case-insensitive comparison of the chosen column's text, where column 0 is the item text
        /// and columns 1 to 9 are subitems. The result is negated for descending order, and -1
        /// makes every pair equal.
        /// </summary>
        private int CompareComputers(ListViewItem x, ListViewItem y)
        {
            if (this.sortColumnIndexComputers != -1)
            {
                int result = 0;

                switch (this.sortColumnIndexComputers)
                {
                    case 0: //computer name
                        result = String.Compare(x.Text, y.Text, true);
                        break;
                    case 1: //group name
                        result = String.Compare(x.SubItems[1].Text, y.SubItems[1].Text, true);
                        break;
                    case 2: //licenseing
                        result = String.Compare(x.SubItems[2].Text, y.SubItems[2].Text, true);
                        break;
                    case 3: //Os type
                        result = String.Compare(x.SubItems[3].Text, y.SubItems[3].Text, true);
                        break;
                    case 4: //win log
                        result = String.Compare(x.SubItems[4].Text, y.SubItems[4].Text, true);
                        break;
                    case 5: //w3c
                        result = String.Compare(x.SubItems[5].Text, y.SubItems[5].Text, true);
                        break;
                    case 6: //syslog
                        result = String.Compare(x.SubItems[6].Text, y.SubItems[6].Text, true);
                        break;
                    case 7: //snmp
                        result = String.Compare(x.SubItems[7].Text, y.SubItems[7].Text, true);
                        break;
                    case 8: //sql
                        result = String.Compare(x.SubItems[8].Text, y.SubItems[8].Text, true);
                        break;
                    case 9: //Audit
                        result = String.Compare(x.SubItems[9].Text, y.SubItems[9].Text, true);
                        break;
                }

                if (!this.sortAscendingComputers)
                    result = result * (-1);

                return result;

            }
            else
                return 0;

        }

        /// <summary>
        /// Clicking the current sort column flips the direction. Clicking another column clears all
        /// header arrows, selects it and sorts ascending. The list is then sorted in place and the
        /// view refreshed.
        /// </summary>
        private void lvComputers_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (this.sortColumnIndexComputers == e.Column)
            {
                this.sortAscendingComputers = !this.sortAscendingComputers;
            }
            else
            {
                ClearListHeaderComputers();

                this.sortColumnIndexComputers = e.Column;
                this.sortAscendingComputers = true;
            }


            UpdateListHeaderComputers();

            this.computersList.Sort(CompareComputers);

            this.lvComputers.Refresh();
        }

        #endregion

        /// <summary>
        /// Header image 0 marks ascending and 1 marks descending on the current sort column.
        /// </summary>
        private void UpdateListHeaderComputers()
        {
            if (this.sortColumnIndexComputers != -1)
            {
                ListViewUtils.SetHeaderImage(this.lvComputers.Columns[this.sortColumnIndexComputers],
                                            this.sortAscendingComputers ? 0 : 1);
            }
        }

        /// <summary>
        /// Removes the sort arrows from every column before a different column becomes the sort
        /// key.
        /// </summary>
        private void ClearListHeaderComputers()
        {
            if (this.sortColumnIndexComputers != -1)
            {
                ListViewUtils.ClearHeaderImages(this.lvComputers);
            }
        }

    }
}
