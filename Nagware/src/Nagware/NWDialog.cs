/*
 * Shows a license status dialog that picks one licensing state and fills the form's labels and
 * rich text box with that state's message, remaining days and event statistics. NWDialog_Load
 * makes the choice: first from selmcrmi.Licensing key checks, then from the flags on the
 * LicenseData passed to the constructor. In the rich text box, one phrase is styled as a link and
 * its character range is stored, so the mouse handlers can change the cursor and open a help
 * article. Other buttons and links open web pages with Process.Start or send requests through the
 * host IFramework. UpdateDialog reloads the license data and runs the load routine again.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using CalvaTro;
using System.Xml;
using System.Globalization;

namespace Nagware
{
	/// <summary>
	/// Fixed-size dialog with no taskbar entry; the Framework property must be set before any
	/// handler that calls SendRequest runs.
	/// </summary>
	public class NWDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Starts as the constructor argument and is replaced by UpdateDialog; NWDialog_Load and
		/// CallHome read its flags and counters.
		/// </summary>
		public LicenseData licenseData;
		/// <summary>
		/// Host framework used by the licensed branch of the load routine and by the key-related
		/// links to send "select" requests to "plnware".
		/// </summary>
		private CalvaTro.IFramework framework;
		private System.Windows.Forms.PictureBox pictureBoxLogo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Panel panelData;
		private System.Windows.Forms.Button btnBuyNow;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblCompScanned;
		private System.Windows.Forms.Label lblEvalDays;
		private System.Windows.Forms.Label lblTotalEvAchived;
		private System.Windows.Forms.Label lblCriticalSecurity;
		private System.Windows.Forms.Panel panelEvalKey;
		private System.Windows.Forms.RichTextBox rchTextBoxEval;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.LinkLabel linkResselerLinkNotExpired;
		private System.Windows.Forms.LinkLabel linkResellExpired;
		private System.Windows.Forms.Label lblNoiseEvents;
		private System.Windows.Forms.Label label8;
		/// <summary>
		/// Set to true by EnterLicenseKey just before the dialog closes, so a caller can read
		/// EditLicense afterwards to learn that the user chose to enter a key.
		/// </summary>
		private bool editLicense;
		private CalvaTro.UI.BorderedPanel borderedPanel;

		/// <summary>
		/// Turns the license state into a code and passes it with 5 and DaysPassed to
		/// StaticFunctions.MakeRequest. Active evaluation, short evaluation or reseller gives 1; an
		/// expired or invalid state gives 2; anything else, such as a licensed key, stays 0. For
		/// example, IsResellExp alone gives 2.
		/// </summary>
		private void CallHome()
		{
			int action = 0;

			// Active states are tested first, so if an active flag and an expired flag were both
			// set, the code would be 1.
			if (licenseData.IsEval || licenseData.IsShortEval || licenseData.IsResell )
				action = 1;
			else if (licenseData.IsEvalExp || licenseData.IsShortEvalExp || licenseData.IsResellExp || licenseData.IsInvalid )
				action = 2;

			int licOrEval = action;
			string str = "";
			StaticFunctions.MakeRequest(5, licOrEval, licenseData.DaysPassed, str);
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Host framework; it has to be assigned after construction because the constructor takes
		/// only the license data.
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
		/// Reports whether the dialog closed because the user asked to enter a license key.
		/// </summary>
		public bool EditLicense
		{
			get
			{
				return this.editLicense;
			}

			set
			{
				this.editLicense = value;
			}
		}

		/// <summary>
		/// Character range of the clickable phrase in rchTextBoxEval, with -1 meaning no link. The
		/// end is start plus phrase length, and the hit tests compare inclusively, so they also
		/// match the character just past the phrase.
		/// </summary>
		private int selectionClickHereStart = -1;
		private int selectionClickHereEnd = -1;		
		/// <summary>
		/// InitializeComponent has to run before the license data is stored, because the load
		/// routine relies on the controls it creates.
		/// </summary>
		public NWDialog( LicenseData licenseData )
		{	
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.licenseData = licenseData;			
		}

		/// <summary>
		/// Fills the whole form from the current state. The first matching branch wins: HackedKey,
		/// SuspectKey, short evaluation, expired short evaluation, evaluation, expired evaluation,
		/// reseller, expired reseller, invalid, then licensed. If none match, only the resets at
		/// the top apply. UpdateDialog runs it again, so every visibility and link-range field it
		/// depends on is reset first.
		/// </summary>
		private void NWDialog_Load(object sender, System.EventArgs e)
		{
			selmcrmi.Branding branding = new selmcrmi.Branding();
			this.Text = branding.GetProperty("ProductNameLong");
			// Bold variant made from the box's font as it stands before the reset to regular
			// below; it is applied to the emphasised phrases in the evaluation branches.
			Font boldFont = new Font( this.rchTextBoxEval.Font, FontStyle.Bold);
			// These resets undo a previous run: the reseller branches hide Buy Now and show a
			// reseller link, and every branch that sets a link overwrites the stored range.
			linkResselerLinkNotExpired.Visible = false;
			linkResellExpired.Visible = false;
			this.btnBuyNow.Visible = true;
			this.pnlInvalidKey.Visible = false;
			selectionClickHereEnd = -1;
			selectionClickHereStart = -1;

			rchTextBoxEval.Font = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
			rchTextBoxEval.ForeColor = Color.Black;
			
			selmcrmi.Licensing lic = new selmcrmi.Licensing();
			// Whole days since the last valid date. For example, 12 days ago gives 30 - 12 = 18,
			// which the hacked and suspect messages show as the days remaining.
			int numdays = (System.DateTime.Now - lic.LastValidDate).Days;

			// A hacked key is tested before any LicenseData flag, so it replaces whatever
			// evaluation or license state the data reports.
			if(lic.HackedKey)
			{
				this.labelStatus.ForeColor = Color.Black;
				this.labelStatus.Text = string.Format(Nagware.Properties.Resources.StatusSuspectKey);
				this.rchTextBoxEval.Visible = true;
				this.rchTextBoxEval.Text = string.Format(Nagware.Properties.Resources.StatusHackedKeyResolution, (30-numdays).ToString());
				// Styling pattern used by every branch: select all and reset to regular, then
				// RichTextBox.Find selects the phrase, so the following SelectionFont and
				// SelectionColor apply only to that phrase.
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.TellMeMoreString);
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				// The range is read from the selection that Find left, and the length comes from
				// the resource string that was searched for.
				selectionClickHereStart = rchTextBoxEval.SelectionStart;
				selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.TellMeMoreString.Length;
				DateTime helper = System.DateTime.Now;
				this.lblEvalDays.Text = string.Format(Nagware.Properties.Resources.HackedKeyDays);
				this.lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );
			}
			else if(lic.SuspectKey)
			{
				this.labelStatus.ForeColor = Color.Black;
				this.labelStatus.Text = string.Format(Nagware.Properties.Resources.StatusSuspectKey);
				this.rchTextBoxEval.Visible = true;
				this.rchTextBoxEval.Text = string.Format(Nagware.Properties.Resources.StatusSuspectKeyResolution, (30-numdays));
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.TellMeMoreString);
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				selectionClickHereStart = rchTextBoxEval.SelectionStart;
				selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.TellMeMoreString.Length;
				DateTime helper = System.DateTime.Now;
				this.lblEvalDays.Text = string.Format(Nagware.Properties.Resources.SuspectKeyDays, (30-numdays));
				this.lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );
			}
			else if( licenseData.IsShortEval )
			{
				this.labelStatus.ForeColor = Color.Black;
				this.labelStatus.Text =  string.Format(Nagware.Properties.Resources.StatusShortEvaluation,(licenseData.EvaluationDays - licenseData.DaysPassed).ToString());
				this.rchTextBoxEval.Text = Nagware.Properties.Resources.MessageLicAboutToExpireShort;
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionColor = Color.Black;
				this.rchTextBoxEval.Visible = true;
				DateTime helper = System.DateTime.Now;
				helper = helper.AddDays(10 - licenseData.DaysPassed);
				this.lblEvalDays.Text = string.Format(Nagware.Properties.Resources.DaysLeftAboutToExpire, (licenseData.EvaluationDays - licenseData.DaysPassed).ToString(), helper.ToShortDateString());
				// The phrase searched last decides the link range, so HereString must stay after
				// the two bold phrases; moving it earlier would make the stored range point at a
				// bold phrase.
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.ExtendEvaluationMessage);
				this.rchTextBoxEval.SelectionFont = boldFont;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.BuyNowMessage);
				this.rchTextBoxEval.SelectionFont = boldFont;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.HereString);
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				this.selectionClickHereStart = rchTextBoxEval.SelectionStart;
				this.selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.HereString.Length;
				this.lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );
			}
			else if( licenseData.IsShortEvalExp )
			{
				this.labelStatus.ForeColor = Color.Red;
				this.labelStatus.Text =  Nagware.Properties.Resources.StatusLicExpired;
				DateTime helper = System.DateTime.Now;
				helper = helper.AddDays(-licenseData.DaysPassed + licenseData.EvaluationDays);
				this.lblEvalDays.Text = string.Format(Nagware.Properties.Resources.DaysLeftLicExpired, "0", helper.ToShortDateString());
				this.rchTextBoxEval.Visible = true;
				this.rchTextBoxEval.Text = Nagware.Properties.Resources.MessageLicExpiredShort;
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionColor = Color.Black;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.BuyNowMessage);
				this.rchTextBoxEval.SelectionFont = boldFont;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.ExtendEvaluationMessage);
				this.rchTextBoxEval.SelectionFont = boldFont;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.HereString);
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				this.selectionClickHereStart = rchTextBoxEval.SelectionStart;
				this.selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.HereString.Length;
				this.lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );
			}
			else if( licenseData.IsEval )
			{
				this.labelStatus.ForeColor = Color.Black;
				this.labelStatus.Text =  string.Format(Nagware.Properties.Resources.StatusLicAboutToExpire, (licenseData.EvaluationDays - licenseData.DaysPassed).ToString());
				this.rchTextBoxEval.Visible = true;
				this.rchTextBoxEval.Text = Nagware.Properties.Resources.MessageLicExtendedAboutToExpire;
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionColor = Color.Black;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.BuyNowMessage);
				this.rchTextBoxEval.SelectionFont = boldFont;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.ClickHereString);
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				this.selectionClickHereStart = rchTextBoxEval.SelectionStart;
				this.selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.ClickHereString.Length;
				DateTime helper = System.DateTime.Now;
				helper = helper.AddDays(licenseData.EvaluationDays - licenseData.DaysPassed);
				this.lblEvalDays.Text = string.Format(Nagware.Properties.Resources.DaysLeftAboutToExpire, (licenseData.EvaluationDays - licenseData.DaysPassed).ToString(), helper.ToShortDateString());
				this.lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );
			}
			else if( licenseData.IsEvalExp )
			{
				this.labelStatus.ForeColor = Color.Red;
				this.labelStatus.Text = Nagware.Properties.Resources.StatusLicExpired;
				this.rchTextBoxEval.Visible = true;
				this.rchTextBoxEval.Text = Nagware.Properties.Resources.MessageLicExtendedExpired;
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionColor = Color.Black;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.BuyNowMessage);
				this.rchTextBoxEval.SelectionFont = boldFont;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.ClickHereString);
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				this.selectionClickHereStart = rchTextBoxEval.SelectionStart;
				this.selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.ClickHereString.Length;
				DateTime helper = System.DateTime.Now;
				helper = helper.AddDays(licenseData.EvaluationDays - licenseData.DaysPassed);
				this.lblEvalDays.Text = string.Format(Nagware.Properties.Resources.DaysLeftLicExpired, "0", helper.ToShortDateString());
				this.lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );
			}
			else if(licenseData.IsResell)
			{
				this.labelStatus.ForeColor = Color.Black;
				this.labelStatus.Text = string.Format(Nagware.Properties.Resources.StatusLicAboutToExpire, (licenseData.EvaluationDays - licenseData.DaysPassed).ToString());
				DateTime helper = System.DateTime.Now;
				helper = helper.AddDays(licenseData.EvaluationDays - licenseData.DaysPassed);
				this.lblEvalDays.Text = string.Format(Nagware.Properties.Resources.DaysLeftAboutToExpire, (licenseData.EvaluationDays - licenseData.DaysPassed).ToString(),helper.ToShortDateString());
				this.rchTextBoxEval.Visible = true;
				this.rchTextBoxEval.Text =Nagware.Properties.Resources.MessageLicResellerAboutToExpire;
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionColor = Color.Black;
				// The reseller message is searched for the invariant lower-case form of
				// ClickHereString, while the range end uses the length of the original string.
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.ClickHereString.ToLower(CultureInfo.InvariantCulture));
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				this.selectionClickHereStart = rchTextBoxEval.SelectionStart;
				this.selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.ClickHereString.Length;
				this.btnBuyNow.Visible = false;
				this.lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );

				this.linkResselerLinkNotExpired.Visible = true;
				// The link shares panelEvalKey with the rich text box, so it is raised above the
				// box to stay visible and clickable.
				linkResselerLinkNotExpired.BringToFront();
			}
			else if(licenseData.IsResellExp)
			{
				this.labelStatus.ForeColor = Color.Red;
				this.labelStatus.Text = Nagware.Properties.Resources.StatusLicExpired;
				DateTime helper = System.DateTime.Now;
				helper = helper.AddDays(licenseData.EvaluationDays - licenseData.DaysPassed);
				this.lblEvalDays.Text = string.Format(Nagware.Properties.Resources.DaysLeftLicExpired, "0", helper.ToShortDateString());
				this.rchTextBoxEval.Visible = true;
				this.rchTextBoxEval.Text = Nagware.Properties.Resources.MessageLicResselerExpired;
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionColor = Color.Black;
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.ClickHereString.ToLower(CultureInfo.InvariantCulture));
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				this.selectionClickHereStart = rchTextBoxEval.SelectionStart;
				this.selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.ClickHereString.Length;
				this.btnBuyNow.Visible = false;
				this.lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );
                linkResellExpired.Visible = true;
            }
			else if( licenseData.IsInvalid )
			{
				this.labelStatus.ForeColor = Color.Red;
				this.labelStatus.Text = Nagware.Properties.Resources.StatusInvalidKey;
                this.rchTextBoxEval.Visible = true;
                this.lnkUpdateKey.BringToFront();
				this.rchTextBoxEval.Text = string.Format(Nagware.Properties.Resources.MessageLicInvalid, Environment.NewLine);
				this.rchTextBoxEval.SelectAll();
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Regular);
				this.rchTextBoxEval.SelectionStart = rchTextBoxEval.Find(Nagware.Properties.Resources.TellMeMoreString);
				this.rchTextBoxEval.SelectionFont = new Font( this.rchTextBoxEval.Font, FontStyle.Underline);
				this.rchTextBoxEval.SelectionColor = Color.RoyalBlue;
				this.selectionClickHereStart = rchTextBoxEval.SelectionStart;
				this.selectionClickHereEnd = rchTextBoxEval.SelectionStart + Nagware.Properties.Resources.TellMeMoreString.Length;
                lblEvalDays.Text = Nagware.Properties.Resources.InvalidLicense;
                lblCompScanned.Text = string.Format(Nagware.Properties.Resources.EventSourceMessage, licenseData.TotalComputersScanned.ToString());
				this.lblTotalEvAchived.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalEvents.ToString() );
				this.lblCriticalSecurity.Text = string.Format(Nagware.Properties.Resources.EventsTotalCritical, licenseData.TotalCriticalEvents.ToString() );
				lblNoiseEvents.Text = string.Format(Nagware.Properties.Resources.EventsTotal, licenseData.TotalNoiseEvents.ToString() );
			}
			else if( licenseData.IsLicensed )
			{
				this.Framework.SendRequest("plnware", "idGeneral", "select", true, null );

                // Close the Nagware dialog because it is no longer needed.
                Close();
			}						
		}

		/// <summary>
		/// Opens the registration link from the advanced request settings in the default handler.
		/// </summary>
		private void btnTrial_Click(object sender, EventArgs e)
		{
			Process.Start( NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_Register );
		}

		/// <summary>
		/// Same reseller page as the link for reseller licenses that have not expired.
		/// </summary>
		private void linkResellExpired_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start( NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_Resellers );
		}

		/// <summary>
		/// Reports the license state through CallHome before opening the purchase URL built by
		/// StaticFunctions.CreateURL(false).
		/// </summary>
		private void btnBuyNow_Click(object sender, EventArgs e)
		{
			CallHome();
			Process.Start( StaticFunctions.CreateURL(false) );
		}

		private void linkResselerLinkNotExpired_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start( NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_Resellers );
		}

        /// <summary>
        /// Asks the host to update the license with the "updateLic" argument, then redraws the
        /// dialog from freshly read license data.
        /// </summary>
        private void lnkEditLicenseKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Framework.SendRequest( "plnware", "idGeneral", "select", false, new object[] { "updateLic" } );
            UpdateDialog();
        }

		/// <summary>
		/// Replaces licenseData with StaticFunctions.GetLicenseData() and runs the load routine
		/// again. The routine ignores its arguments, so placeholder ones are passed. If the new
		/// data is licensed, the dialog closes.
		/// </summary>
		private void UpdateDialog()
		{
			licenseData = StaticFunctions.GetLicenseData();
            NWDialog_Load( new object(), new EventArgs() );
		}

		/// <summary>
		/// A click only counts when a link range was set and the character under the pointer falls
		/// inside it.
		/// </summary>
		private void rchTextBoxEval_MouseDown(object sender, MouseEventArgs e)
		{
			if( selectionClickHereStart != -1 )
			{
				int charIndex = rchTextBoxEval.GetCharIndexFromPosition(e.Location);
				if( charIndex >= selectionClickHereStart && charIndex <= selectionClickHereEnd)
				{
					LaunchKBaseArticle();
					// Clears the selection so the click leaves no highlighted text in the
					// read-only box.
					rchTextBoxEval.SelectionStart = 0;
					rchTextBoxEval.SelectionLength = 0;
				}
			}
		}

		/// <summary>
		/// Asks the host to show the license page, records the choice in editLicense, and closes,
		/// so the caller decides what happens next.
		/// </summary>
		private void EnterLicenseKey()
		{
			this.Framework.SendRequest( "plnware", "idGeneral", "select", true, new object[] { "showLicensePage" } );			
			editLicense = true;
			this.Close();
		}		

		/// <summary>
		/// Shows the hand cursor over the link range and the default cursor elsewhere; with no
		/// range set, the cursor stays as it is.
		/// </summary>
		private void rchTextBoxEval_MouseMove(object sender, MouseEventArgs e)
		{
			if( selectionClickHereStart != -1 )
			{
				int charIndex = rchTextBoxEval.GetCharIndexFromPosition(e.Location);
				if( charIndex >= selectionClickHereStart && charIndex <= selectionClickHereEnd)
				{
					rchTextBoxEval.Cursor = Cursors.Hand;
				}
				else
				{
					rchTextBoxEval.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Asks the host to show the invalid-license link target, passing false and
		/// "showInvalidLicenseLink".
		/// </summary>
		private void lnkInvalidKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.Framework.SendRequest( "plnware", "idGeneral", "select", false, new object[] { "showInvalidLicenseLink" } );
		}

		/// <summary>
		/// Filled on first use by LoadHelpTopics. It stays null if loading fails, so later clicks
		/// try again; it becomes an empty string if the XML has no such node, and then no reload is
		/// tried.
		/// </summary>
		private string linkKbase;
		/// <summary>
		/// Both are read from the help topics file together with linkKbase; the methods here do not
		/// read them after that.
		/// </summary>
		private string helpTopicGeneral;
		private string helpFile;
		/// <summary>
		/// Loads help topics on first use and opens the article link. The empty catch swallows
		/// every error, including a null or empty link, so a click never raises an exception from
		/// here.
		/// </summary>
		public void LaunchKBaseArticle()
		{
			try
			{
				if ( linkKbase == null )
					LoadHelpTopics();

				Process.Start(linkKbase);
			}
			catch { }
		}

		/// <summary>
		/// Reads toolcfg_helpTopics.xml from the configured data folder. Any load or lookup error
		/// is logged, and the fields that were not yet assigned keep their previous values.
		/// </summary>
		private void LoadHelpTopics()
		{
			selmcrmi.GlobalConfig config = new selmcrmi.GlobalConfig();
			string xmlFilePath = config.DataFolder + @"\toolcfg_helpTopics.xml";

			XmlDocument xmlDoc = new XmlDocument();
			// With the resolver cleared, the document loads without fetching any external DTDs or
			// entities it refers to.
			xmlDoc.XmlResolver = null;
			try
			{
				xmlDoc.Load( xmlFilePath );
				// The help file path is HomeFolder joined directly to the stored value, so the
				// stored value must carry its own leading separator if one is needed.
				helpFile = config.HomeFolder + GetHelpTopicValue( xmlDoc, "HelpFile" );
				helpTopicGeneral = GetHelpTopicValue( xmlDoc, "LicensingTopicId" );
				linkKbase = GetHelpTopicValue( xmlDoc, "KbaseInvalidKey" );
			}
			catch (Exception ex)
			{
				LANDETROLog.LogError( ex.Message );
			}
		}

		/// <summary>
		/// Returns the text of the direct child element of the HelpTopics root; for example,
		/// "HelpFile" selects /HelpTopics/HelpFile. A missing node yields an empty string instead
		/// of null.
		/// </summary>
		private string GetHelpTopicValue( XmlDocument xmlDoc, string name )
		{
			XmlNode node = xmlDoc.SelectSingleNode( "/HelpTopics/" + name );
			if ( node != null )
				return node.InnerText;
			else
				return "";
		}

		private void button1_Click(object sender, EventArgs e)
		{
            AdvancedCallHome.CallLandetroKey();
		}

        /// <summary>
        /// The update-key link shown for invalid keys leads to the same hand-off as entering a new
        /// key.
        /// </summary>
        private void lnkUpdateKey_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            EnterLicenseKey();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Only a disposing call releases the designer components; the base form always
			// disposes its own controls.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( NWDialog ) );
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.panelData = new System.Windows.Forms.Panel();
            this.borderedPanel = new CalvaTro.UI.BorderedPanel();
            this.lnkUpdateKey = new System.Windows.Forms.LinkLabel();
            this.pnlInvalidKey = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.lnkInvalidKey = new System.Windows.Forms.LinkLabel();
            this.label7 = new System.Windows.Forms.Label();
            this.lblCriticalSecurity = new System.Windows.Forms.Label();
            this.lblNoiseEvents = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblTotalEvAchived = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblCompScanned = new System.Windows.Forms.Label();
            this.lblEvalDays = new System.Windows.Forms.Label();
            this.btnBuyNow = new System.Windows.Forms.Button();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.panelEvalKey = new System.Windows.Forms.Panel();
            this.linkResselerLinkNotExpired = new System.Windows.Forms.LinkLabel();
            this.linkResellExpired = new System.Windows.Forms.LinkLabel();
            this.rchTextBoxEval = new System.Windows.Forms.RichTextBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.btnTrial = new System.Windows.Forms.Button();
            this.panelData.SuspendLayout();
            this.borderedPanel.SuspendLayout();
            this.pnlInvalidKey.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.panelEvalKey.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.SystemColors.Window;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources( this.btnOK, "btnOK" );
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // panelData
            // 
            this.panelData.Controls.Add( this.borderedPanel );
            resources.ApplyResources( this.panelData, "panelData" );
            this.panelData.Name = "panelData";
            // 
            // borderedPanel
            // 
            this.borderedPanel.Border = CalvaTro.UI.BorderType.None;
            this.borderedPanel.Controls.Add( this.lnkUpdateKey );
            this.borderedPanel.Controls.Add( this.pnlInvalidKey );
            this.borderedPanel.Controls.Add( this.lblCriticalSecurity );
            this.borderedPanel.Controls.Add( this.lblNoiseEvents );
            this.borderedPanel.Controls.Add( this.label3 );
            this.borderedPanel.Controls.Add( this.label8 );
            this.borderedPanel.Controls.Add( this.label4 );
            this.borderedPanel.Controls.Add( this.lblTotalEvAchived );
            this.borderedPanel.Controls.Add( this.label5 );
            this.borderedPanel.Controls.Add( this.label6 );
            this.borderedPanel.Controls.Add( this.lblCompScanned );
            this.borderedPanel.Controls.Add( this.lblEvalDays );
            this.borderedPanel.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources( this.borderedPanel, "borderedPanel" );
            this.borderedPanel.Name = "borderedPanel";
            // 
            // lnkUpdateKey
            // 
            resources.ApplyResources( this.lnkUpdateKey, "lnkUpdateKey" );
            this.lnkUpdateKey.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkUpdateKey.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lnkUpdateKey.Name = "lnkUpdateKey";
            this.lnkUpdateKey.TabStop = true;
            this.lnkUpdateKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.lnkUpdateKey_LinkClicked );
            // 
            // pnlInvalidKey
            // 
            this.pnlInvalidKey.Controls.Add( this.label9 );
            this.pnlInvalidKey.Controls.Add( this.lnkInvalidKey );
            this.pnlInvalidKey.Controls.Add( this.label7 );
            resources.ApplyResources( this.pnlInvalidKey, "pnlInvalidKey" );
            this.pnlInvalidKey.Name = "pnlInvalidKey";
            // 
            // label9
            // 
            resources.ApplyResources( this.label9, "label9" );
            this.label9.ForeColor = System.Drawing.Color.Black;
            this.label9.Name = "label9";
            // 
            // lnkInvalidKey
            // 
            resources.ApplyResources( this.lnkInvalidKey, "lnkInvalidKey" );
            this.lnkInvalidKey.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lnkInvalidKey.Name = "lnkInvalidKey";
            this.lnkInvalidKey.TabStop = true;
            this.lnkInvalidKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.lnkInvalidKey_LinkClicked );
            // 
            // label7
            // 
            resources.ApplyResources( this.label7, "label7" );
            this.label7.ForeColor = System.Drawing.Color.Black;
            this.label7.Name = "label7";
            // 
            // lblCriticalSecurity
            // 
            resources.ApplyResources( this.lblCriticalSecurity, "lblCriticalSecurity" );
            this.lblCriticalSecurity.ForeColor = System.Drawing.Color.Red;
            this.lblCriticalSecurity.Name = "lblCriticalSecurity";
            // 
            // lblNoiseEvents
            // 
            resources.ApplyResources( this.lblNoiseEvents, "lblNoiseEvents" );
            this.lblNoiseEvents.ForeColor = System.Drawing.Color.Red;
            this.lblNoiseEvents.Name = "lblNoiseEvents";
            // 
            // label3
            // 
            resources.ApplyResources( this.label3, "label3" );
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Name = "label3";
            // 
            // label8
            // 
            resources.ApplyResources( this.label8, "label8" );
            this.label8.ForeColor = System.Drawing.Color.Black;
            this.label8.Name = "label8";
            // 
            // label4
            // 
            resources.ApplyResources( this.label4, "label4" );
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Name = "label4";
            // 
            // lblTotalEvAchived
            // 
            resources.ApplyResources( this.lblTotalEvAchived, "lblTotalEvAchived" );
            this.lblTotalEvAchived.ForeColor = System.Drawing.Color.Red;
            this.lblTotalEvAchived.Name = "lblTotalEvAchived";
            // 
            // label5
            // 
            resources.ApplyResources( this.label5, "label5" );
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources( this.label6, "label6" );
            this.label6.ForeColor = System.Drawing.Color.Black;
            this.label6.Name = "label6";
            // 
            // lblCompScanned
            // 
            resources.ApplyResources( this.lblCompScanned, "lblCompScanned" );
            this.lblCompScanned.ForeColor = System.Drawing.Color.Red;
            this.lblCompScanned.Name = "lblCompScanned";
            // 
            // lblEvalDays
            // 
            resources.ApplyResources( this.lblEvalDays, "lblEvalDays" );
            this.lblEvalDays.ForeColor = System.Drawing.Color.Red;
            this.lblEvalDays.Name = "lblEvalDays";
            // 
            // btnBuyNow
            // 
            this.btnBuyNow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnBuyNow.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnBuyNow.FlatAppearance.BorderSize = 0;
            this.btnBuyNow.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnBuyNow.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            resources.ApplyResources( this.btnBuyNow, "btnBuyNow" );
            this.btnBuyNow.ForeColor = System.Drawing.Color.White;
            this.btnBuyNow.Image = global::Nagware.Properties.Resources.buynow;
            this.btnBuyNow.Name = "btnBuyNow";
            this.btnBuyNow.UseVisualStyleBackColor = true;
            this.btnBuyNow.Click += new System.EventHandler( this.btnBuyNow_Click );
            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.BackColor = System.Drawing.Color.White;
            this.pictureBoxLogo.Image = global::Nagware.Properties.Resources.landetro_logo;
            resources.ApplyResources( this.pictureBoxLogo, "pictureBoxLogo" );
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.TabStop = false;
            // 
            // panelEvalKey
            // 
            this.panelEvalKey.Controls.Add( this.linkResselerLinkNotExpired );
            this.panelEvalKey.Controls.Add( this.linkResellExpired );
            this.panelEvalKey.Controls.Add( this.rchTextBoxEval );
            resources.ApplyResources( this.panelEvalKey, "panelEvalKey" );
            this.panelEvalKey.Name = "panelEvalKey";
            // 
            // linkResselerLinkNotExpired
            // 
            this.linkResselerLinkNotExpired.LinkColor = System.Drawing.Color.RoyalBlue;
            resources.ApplyResources( this.linkResselerLinkNotExpired, "linkResselerLinkNotExpired" );
            this.linkResselerLinkNotExpired.Name = "linkResselerLinkNotExpired";
            this.linkResselerLinkNotExpired.TabStop = true;
            this.linkResselerLinkNotExpired.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.linkResselerLinkNotExpired_LinkClicked );
            // 
            // linkResellExpired
            // 
            resources.ApplyResources( this.linkResellExpired, "linkResellExpired" );
            this.linkResellExpired.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkResellExpired.Name = "linkResellExpired";
            this.linkResellExpired.TabStop = true;
            this.linkResellExpired.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.linkResellExpired_LinkClicked );
            // 
            // rchTextBoxEval
            // 
            this.rchTextBoxEval.BackColor = System.Drawing.Color.White;
            this.rchTextBoxEval.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rchTextBoxEval.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources( this.rchTextBoxEval, "rchTextBoxEval" );
            this.rchTextBoxEval.Name = "rchTextBoxEval";
            this.rchTextBoxEval.ReadOnly = true;
            this.rchTextBoxEval.MouseDown += new System.Windows.Forms.MouseEventHandler( this.rchTextBoxEval_MouseDown );
            this.rchTextBoxEval.MouseMove += new System.Windows.Forms.MouseEventHandler( this.rchTextBoxEval_MouseMove );
            // 
            // labelStatus
            // 
            resources.ApplyResources( this.labelStatus, "labelStatus" );
            this.labelStatus.Name = "labelStatus";
            // 
            // btnTrial
            // 
            this.btnTrial.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTrial.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnTrial.FlatAppearance.BorderSize = 0;
            this.btnTrial.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnTrial.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            resources.ApplyResources( this.btnTrial, "btnTrial" );
            this.btnTrial.ForeColor = System.Drawing.Color.White;
            this.btnTrial.Image = global::Nagware.Properties.Resources._30daytrial;
            this.btnTrial.Name = "btnTrial";
            this.btnTrial.UseVisualStyleBackColor = true;
            this.btnTrial.Click += new System.EventHandler( this.btnTrial_Click );
            // 
            // NWDialog
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add( this.btnTrial );
            this.Controls.Add( this.panelEvalKey );
            this.Controls.Add( this.panelData );
            this.Controls.Add( this.labelStatus );
            this.Controls.Add( this.btnBuyNow );
            this.Controls.Add( this.btnOK );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.pictureBoxLogo );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NWDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler( this.NWDialog_Load );
            this.panelData.ResumeLayout( false );
            this.borderedPanel.ResumeLayout( false );
            this.borderedPanel.PerformLayout();
            this.pnlInvalidKey.ResumeLayout( false );
            this.pnlInvalidKey.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.panelEvalKey.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Created in InitializeComponent; pnlInvalidKey is hidden again at the start of every
        /// load, and lnkUpdateKey is brought to the front only for invalid keys.
        /// </summary>
        private System.Windows.Forms.Panel pnlInvalidKey;
        private System.Windows.Forms.LinkLabel lnkInvalidKey;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnTrial;
        private System.Windows.Forms.LinkLabel lnkUpdateKey;
    }
}
