/*
 * Main application window that hosts the page container, menu strip, status strip and a bottom
 * note bar, and acts for a Controller given at construction. Status methods switch the progress
 * bar and the two text labels on and off. CheckForNewerBuilds stores the product information,
 * subscribes to the update service's BuildData event and starts an async build-number request. The
 * callback compares the result with the running build and the highest installed cumulative patch,
 * may show a clickable note that opens the download location, and then unsubscribes. The note bar
 * keeps a type-based priority, so lower-priority notes cannot replace the current one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CalvaTro.Data;
using CalvaTro.Services;
using CalvaTro.UI_Controls;

using CalvaTro.UI.ToolStrips;
using GarreNo;
using selmcrmi;
using Updater;
using UpdaterLib;

namespace CalvaTro.UI
{
	#region FrmMain

	/// <summary>
	/// Summary description for FrmMain.
	///
	/// Main view. It creates the pages and hosts the ToolBar, MainStatusBar, and any Forms.
	/// </summary>
	internal class FrmMain : Form
	{

		#region Constructor

		/// <summary>
		/// The controller is stored after InitializeComponent; the Load, Shown and FormClosing
		/// handlers wired there read frameworkController when those events fire later.
		/// </summary>
		public FrmMain(Controller controler)
		{
			InitializeComponent();

			frameworkController = controler;
		}

		#endregion

		#region Events

		/// <summary>
		/// MDI container window is loading.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FrmMain_Load(object sender, EventArgs e)
		{
			// Forwards activation to the page container, which passes it to its active page if one
			// exists.
			mainMenuStrip.Renderer = new MenuStripRenderer();

			// init main pages control
			this.pagesControl.OnSelect();
		}

		/// <summary>
		/// Selects a page
		/// </summary>
		/// <param name="pageId">The page ID</param>
		public void SelectPage(string pageId)
		{
				this.pagesControl.SelectPage(pageId);
		}

		/// <summary>
		/// A progress of -1 hides the bar, and a null text hides the label but leaves its old text
		/// in place. An out-of-range progress, such as 150 on a 0–100 bar, shows the bar without
		/// moving its value.
		/// </summary>
		public void SetStatus(string text, int progress, bool marquee)
		{
			this.statusStrip.Visible = true;

			this.toolStripProgressBar.Visible = (progress != -1);

			this.toolStripStatusLabel.Visible = (text != null);

			this.toolStripProgressBar.Style = marquee ?
				ProgressBarStyle.Marquee :
				ProgressBarStyle.Blocks;


			// The range check is needed because ProgressBar.Value throws
			// ArgumentOutOfRangeException outside Minimum..Maximum.
			if (progress != -1 && progress >= toolStripProgressBar.Minimum && progress <= toolStripProgressBar.Maximum)
			{
				this.toolStripProgressBar.Value = progress;
			}

			if (text != null)
			{
				this.toolStripStatusLabel.Text = text;
			}
		}

		/// <summary>
		/// Changes the text of a status bar section.
		/// </summary>
		/// <param name="text">The new text</param>
		/// <param name="section">The index of the section to change</param>
		public void SetStatusEx(string text, byte section)
		{
			// If visible, yield the space for the progressBarStatus
			toolStripStatusLabel.Visible = true;
			// AutoSize must be off for Width to take effect. With a form width of 850 and a
			// progress bar width of 100, each label gets (850-100-50)/2 = 350.
			toolStripStatusLabel.AutoSize = false;
			// always new width
			toolStripStatusLabel.Width = (this.Width - toolStripProgressBar.Width - 50) / 2;
			toolStripStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.Right;

			toolStripStatusLabelEx.Visible = true;
			toolStripStatusLabelEx.AutoSize = false;
			// always new width
			toolStripStatusLabelEx.Width = (this.Width - toolStripProgressBar.Width - 50) / 2;

			this.statusStrip.Visible = true;

			// Set the text of the requested section
			switch (section)
			{
				// For any section other than 0 or 1, both labels are still shown and resized, but
				// no text changes.
				case 0:
					toolStripStatusLabel.Text = text;
					break;
				case 1:
					toolStripStatusLabelEx.Text = text;
					break;
			}
		}

		public void SetStatusSaveImage(bool visible)
		{
			this.toolStripStatusLabelSaveImage.Visible = visible;
		}

		/// <summary>
		/// Check, if any newer build is available
		/// </summary>
		/// <param name="productInfo"></param>
		public void CheckForNewerBuilds(IProductInformation productInfo)
		{
			// The callback and DownloadNewerBuild both read this field, so it must be set before
			// the request starts.
			this.productInformation = productInfo;

            CheckForUpdatesService checkForUpdatesService = (CheckForUpdatesService)this.frameworkController.ServicesManager.GetService(typeof(CheckForUpdatesService));
			// The handler is attached before the request starts, so it is in place when BuildData
			// is raised.
			checkForUpdatesService.BuildData += new CheckForUpdatesService.BuildDataDelegate(checkForUpdatesService_BuildData);

			checkForUpdatesService.GetBuildNumberAsync(productInfo.AutocheckId, productInfo.LanguageId , true);
		}

		#endregion

		private void checkForUpdatesService_BuildData(int buildNumber, Exception error)
		{
		    #region Method Variables

		    string highestPatchBuildNumber ="";

		    #endregion

		    // If the service reports an error, no notice is shown, but the handler is still
		    // detached below.
		    if (error == null)
			{
				Branding brand = new Branding();
			    Updater.UpdaterProcess updaterProcess = new UpdaterProcess();
			    updateHistory = new List<ESMUpdatePackage>();

			    LANDETROLog.LogInfo("Get all installed patches!");
				updateHistory = updaterProcess.LoadUpdateHistory(brand.GetProperty("ProductSignature"));

                // The result is an empty string when no cumulative patch is recorded.
                highestPatchBuildNumber = this.GetLastUpdate(updateHistory);

				LANDETROLog.LogInfo("Compare buildNumber {0} to productInformation build number {1}", buildNumber, productInformation.BuildNumber);
				// A notice needs two conditions: the available build is newer than the running
				// build, and it is above the highest cumulative patch.
				if (buildNumber > productInformation.BuildNumber)
					{
					LANDETROLog.LogInfo("Compare buildNumber {0} to max installed patch build number {1}", buildNumber, highestPatchBuildNumber);
					// The comparison is on text, not numbers. For example, build 1234 against ""
					// gives a positive result, so the notice is shown when no patch is installed.
					if (buildNumber.ToString().CompareTo(highestPatchBuildNumber)>0)
						{
						// A localized string is used first; the compiled resource is the fallback
						// when it is missing or empty.
						string downloadNewerBuild = this.frameworkController.LoadString("DownloadNewerBuild");
						if (string.IsNullOrEmpty(downloadNewerBuild))
							{
							downloadNewerBuild = CalvaTro.Properties.Resources.DownloadNewerBuild;
							}
						this.frameworkController.ShowBottomNoteBar(downloadNewerBuild, BottomNoteType.Information, new EventHandler(DownloadNewerBuild));
						}
					}
			}

			// Detaching here on both the success and error paths means each CheckForNewerBuilds
			// call handles one BuildData result.
			CheckForUpdatesService checkForUpdatesService = (CheckForUpdatesService)this.frameworkController.ServicesManager.GetService(typeof(CheckForUpdatesService));
			checkForUpdatesService.BuildData -= new CheckForUpdatesService.BuildDataDelegate(this.checkForUpdatesService_BuildData);
		}

		/// <summary>
		/// Get last update (patch build number) from a list of ESMUpdatePackages.
		/// </summary>
		/// <param name="updateHistory"></param>
		/// <returns></returns>
		private string GetLastUpdate(List<ESMUpdatePackage> updateHistory)
		{
			// Only cumulative packages count, and the largest PatchID by string order is kept. For
			// example, cumulative "500" and "600" plus non-cumulative "700" yield "600".
			LANDETROLog.LogInfo("Get the max build number of the installed patches");
			string patchBuildNumber = "";
			try
			{
                foreach (ESMUpdatePackage esmUpdatePackage in updateHistory)
                {
                    if (esmUpdatePackage.CumulativePatch && esmUpdatePackage.PatchID.CompareTo(patchBuildNumber) >= 0)
                    {
                        patchBuildNumber = esmUpdatePackage.PatchID;
                    }
                }

                if (patchBuildNumber == "")
                {
                    LANDETROLog.LogInfo("You have no cumulative patch installed!");
                }

                LANDETROLog.LogInfo("The max build number of the installed patches is: {0}", patchBuildNumber);
			}
			catch (Exception ex)
			{
				// On an exception, the error is logged and the highest ID found so far is
				// returned.
				LANDETROLog.LogError("Getting the max build number for installed patches failed! {0}", ex.Message);
			}

			return patchBuildNumber;
		}

		#region Private Methods

		private void DownloadNewerBuild(object sender, EventArgs e)
		{
			// Runs when the note is clicked and opens the stored download location through the
			// shell.
			System.Diagnostics.Process.Start(this.productInformation.DownloadLocation);
		}

		/// <summary>
		/// Form is in the process of closing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Asks the security scanner page whether closing is allowed. Only an explicit boolean
			// false cancels; null or a non-bool result lets the close proceed.
			object result = this.frameworkController.SendRequest("FrmMain", "idSecurityScanner",
				"CanClose", false, false);

			if (result != null && result is bool && (bool)result == false)
			{
				//close no permitted
				LANDETROLog.LogInfo("Cancel close");
				e.Cancel = true;
				return;
			}

			// Unload all pages
			LANDETROLog.LogInfo("Unloading pages...");
			// Pages are unloaded only once the close has not been cancelled.
			this.frameworkController.UnloadPages();
			LANDETROLog.LogInfo("Unloading done.");
		}

		private void FrmMain_Shown(object sender, EventArgs e)
		{
			if (this.frameworkController.AppInitializer != null)
			{
				// Initialization runs after the window is first shown and only when an initializer
				// is set.
				this.frameworkController.AppInitializer.RunInitialization(this.frameworkController);
			}
		}

		#endregion Private Methods

		internal void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler handler)
		{
			// An empty text hides the bar without changing its type.
			if (text.Length == 0)
			{
				this.bottomNote.Visible = false;
				return;
			}

			// When the current type is None, only a None note replaces it. When the current type
			// is Warning, only None or Warning replace it, so an Information note is ignored while
			// a Warning is shown.
			if (this.bottomNote.Type == BottomNoteType.None && type != BottomNoteType.None)
			{
				return;
			}
			if (this.bottomNote.Type == BottomNoteType.Warning && type != BottomNoteType.None && type != BottomNoteType.Warning)
			{
				return;
			}

			this.bottomNote.Visible = true;
			this.bottomNote.NoteText = text;
			this.bottomNote.Type = type;
			// With a handler, the note becomes clickable and bottomNote_Click forwards clicks to
			// it. Without one, any earlier handler is cleared.
			if (handler != null)
			{
				this.bottomNoteEventHandler = handler;
				this.bottomNote.IsClickable = true;
			}
			else
			{
				this.bottomNoteEventHandler = null;
				this.bottomNote.IsClickable = false;
			}
		}

		internal void HideBottomNoteBar()
		{
			this.bottomNote.Visible = false;
			// Resetting the type to Information lifts the None/Warning blocking, so later notes
			// can appear.
			this.bottomNote.Type = BottomNoteType.Information;
		}

		internal void GetBottomNoteBarInfo(out bool Visible, out string Text, out BottomNoteType Type)
		{
			// A hidden bar reports empty text and the Information type, whatever it last held.
			Text = "";
			Type = BottomNoteType.Information;
			Visible = this.bottomNote.Visible;
			if (Visible)
			{
				Text = this.bottomNote.NoteText;
				Type = this.bottomNote.Type;
			}
		}

		private void bottomNote_Close(object sender, EventArgs e)
		{
			this.bottomNote.Visible = false;
			// The note's close button acts like HideBottomNoteBar, including the type reset.
			this.bottomNote.Type = BottomNoteType.Information;
		}

		private void bottomNote_Click(object sender, EventArgs e)
		{
			// Invoked only when the last ShowBottomNoteBar call supplied a handler.
			if (this.bottomNoteEventHandler != null)
			{
				this.bottomNoteEventHandler(sender, e);
			}
		}

		#region Private data

		private Controller frameworkController = null;
		private List<ESMUpdatePackage> updateHistory;
		/// <summary>
		/// Set by CheckForNewerBuilds and read by the build callback and the download handler.
		/// </summary>
		private IProductInformation productInformation = null;
		/// <summary>
		/// Holds the click action of the current note; null when the note is not clickable.
		/// </summary>
		private EventHandler bottomNoteEventHandler = null;
		private System.ComponentModel.IContainer components;
		private MenuStrip mainMenuStrip;
		internal PagesControl pagesControl;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel toolStripStatusLabel;
		private ToolStripProgressBar toolStripProgressBar;
		private BottomNote bottomNote;
		private ToolStripStatusLabel toolStripStatusLabelEx;
		private ToolStripStatusLabel toolStripStatusLabelSaveImage;

		#endregion Private data

		private void toolbarCTP_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{

		}

		#region Windows generated constructor and Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer components container only on explicit disposal, then lets the
			// base form release its controls.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}


			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
			this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabelSaveImage = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.toolStripStatusLabelEx = new System.Windows.Forms.ToolStripStatusLabel();
			this.pagesControl = new PagesControl();
			this.bottomNote = new CalvaTro.UI_Controls.BottomNote();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			//
			// mainMenuStrip
			//
			resources.ApplyResources(this.mainMenuStrip, "mainMenuStrip");
			this.mainMenuStrip.Name = "mainMenuStrip";
			//
			// statusStrip
			//
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelSaveImage,
            this.toolStripStatusLabel,
            this.toolStripProgressBar,
            this.toolStripStatusLabelEx});
			this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			resources.ApplyResources(this.statusStrip, "statusStrip");
			this.statusStrip.Name = "statusStrip";
			//
			// toolStripStatusLabelSaveImage
			//
			this.toolStripStatusLabelSaveImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripStatusLabelSaveImage.Image = global::CalvaTro.Properties.Resources._13_16x16_16m;
			this.toolStripStatusLabelSaveImage.Name = "toolStripStatusLabelSaveImage";
			resources.ApplyResources(this.toolStripStatusLabelSaveImage, "toolStripStatusLabelSaveImage");
			//
			// toolStripStatusLabel
			//
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
			//
			// toolStripProgressBar
			//
			this.toolStripProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripProgressBar.Name = "toolStripProgressBar";
			resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
			this.toolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.toolStripProgressBar.Value = 60;
			//
			// toolStripStatusLabelEx
			//
			this.toolStripStatusLabelEx.Name = "toolStripStatusLabelEx";
			resources.ApplyResources(this.toolStripStatusLabelEx, "toolStripStatusLabelEx");
			//
			// pagesControl
			//
			this.pagesControl.BackColor = System.Drawing.Color.White;
			this.pagesControl.Caption = null;
			resources.ApplyResources(this.pagesControl, "pagesControl");
			this.pagesControl.Framework = null;
			this.pagesControl.Icon = null;
			this.pagesControl.ID = null;
			this.pagesControl.MainPageCaption = null;
			this.pagesControl.MainPageId = null;
			this.pagesControl.Name = "pagesControl";
			this.pagesControl.SplitterPosition = -1;
			this.pagesControl.ToolTipText = "";
			//
			// bottomNote
			//
			this.bottomNote.BackColor = System.Drawing.SystemColors.Info;
			this.bottomNote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.bottomNote.Cursor = System.Windows.Forms.Cursors.Arrow;
			resources.ApplyResources(this.bottomNote, "bottomNote");
			this.bottomNote.IsClickable = false;
			this.bottomNote.Name = "bottomNote";
			this.bottomNote.Type = BottomNoteType.Information;
			this.bottomNote.ClickAction += new System.EventHandler(this.bottomNote_Click);
			this.bottomNote.Close += new System.EventHandler(this.bottomNote_Close);
			//
			// FrmMain
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pagesControl);
			this.Controls.Add(this.mainMenuStrip);
			this.Controls.Add(this.bottomNote);
			this.Controls.Add(this.statusStrip);
			this.DoubleBuffered = true;
			this.MainMenuStrip = this.mainMenuStrip;
			this.Name = "FrmMain";
			this.Load += new System.EventHandler(this.FrmMain_Load);
			this.Shown += new System.EventHandler(this.FrmMain_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

	}

	#endregion
} // namespace CalvaTro.UI
