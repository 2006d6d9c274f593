using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using CalvaTro.Data;
using CalvaTro.UI.ToolStrips;

namespace CalvaTro.UI
{
	#region IPageControl

	/// <summary>
	/// Summary description for PagesControl.
	/// </summary>
	[ToolboxItem(false)]
	internal class PagesControl : UserControl, IPage
    {
		#region Constructor

        /// <summary>
		/// Constructor.
		/// </summary>
		public PagesControl()
		{
			InitializeComponent();
			// Defaults to the main tab bar. IsMainBar must be set before Load, because the
			// renderer and the button type are chosen from it.
			this.isMainBar = true;
        }

        #endregion


  		#region IPage Implementation

		/// <summary>
		/// Notification sent to the page when it is about to be activated.
		/// </summary>
		public void OnSelect()
		{
			if (this.activePage != null)
			{
				(this.activePage as IPage).OnSelect();
			}
		}

		/// <summary>
		/// Notification sent to the page when it is about to be deactivated.
		/// </summary>
		public void OnLeave()
		{
			if (this.activePage != null)
			{
				(this.activePage as IPage).OnLeave();
			}
		}

		public int SplitterPosition
		{
			get
			{
				if (this.activePage != null && this.activePage is IPage)
				{
					return (this.activePage as IPage).SplitterPosition;
				}
				else
				{
					// -1 means there is no active page. ActivatePage then skips restoring a
					// position.
					return -1;
				}
			}
			set
			{
				if (this.activePage != null && this.activePage is IPage)
				{
					(this.activePage as IPage).SplitterPosition = value;
				}
			}
		}

		/// <summary>
		/// Get the page ID.
		/// </summary>
		public string ID
		{
			get { return this.pageId; }
			set { this.pageId = value; }
		}

		/// <summary>
		/// Get/set the page caption.
		/// </summary>
		public string Caption
		{
			get { return this.caption; }
			set { this.caption = value; }
		}

		public string ToolTipText
		{
			// Fixed value; the setter ignores input.
			get {return string.Empty;}
			set {}
		}

		/// <summary>
		/// Get/set the page icon.
		/// </summary>
		public Icon Icon
		{
			get {return null;}
			set {}
		}

		/// <summary>
		/// Get/Set the ref to the framework.
		/// </summary>
		public IFramework Framework
		{
			get { return this.framework; }
			set { this.framework = value; }
		}

		public string MainPageCaption
		{
			get { return null; }
			set {  }
		}

		public string MainPageId
		{
			get { return null; }
			set {  }
		}

		public bool ContainsPagePart(string id)
		{
			// N/A
			return false;
		}

		public void SelectPagePart(string id)
		{
			// N/A
		}

		public bool IsMainBar
		{
			set { this.isMainBar = value; }
		}

		#endregion IPage Implementation

		#region Private Methods

		private void PagesControl_Load(object sender, EventArgs e)
		{
			if (this.isMainBar)
			{
				// The renderer is chosen once, at Load.
				this.toolStrip.Renderer = new TabToolStripRenderer();
            }
            else
            {
				this.toolStrip.Renderer = new SecondaryToolStripRendered();
			}

			// load pages only once Framework has been set
			if (this.Framework != null)
			{
				LoadPages();
			}
		}

		public void LoadPages()
		{
			// Framework must be a Controller; otherwise the cast yields null and this throws.
			List<BasicPageData> pages = (this.Framework as Controller).GetPages(this.ID);
			foreach (BasicPageData page in pages)
			{
				AddPage(page);
			}

			// Set first page
			if (pages.Count > 0)
			{
				// The first page returned becomes the active page.
				this.ActivatePage(pages[0].ID);
			}
		}

		public void SelectPage(string pageId)
		{
			ActivatePage(pageId);
		}

		/// <summary>
		/// Adds a page placeholder in the ToolBar.
		/// </summary>
		/// <param name="page">The page data.</param>
		private void AddPage(BasicPageData page)
		{
			ToolStripButton button;

			if (this.isMainBar)
			{
				button = new TabStripButton();
			}
			else
			{
				button = new ToolStripButton();
				button.Font = new Font(button.Font, FontStyle.Bold);
			}

			button.Text = page.Caption;
			button.Click += new EventHandler(OnToolbarButtonClick);
			if (page.Icon != null)
			{
				button.Image = page.Icon.ToBitmap();
			}
			// The page ID in Tag is what clicks and SetToolbarCheckState match against.
			button.Tag = page.ID;
			this.toolStrip.Items.Add(button);
		}

		/// <summary>
		/// A new page has been selected.
		/// </summary>
		/// <param name="sender">The button that has been pushed.</param>
		/// <param name="e"></param>
		private void OnToolbarButtonClick(object sender, EventArgs e)
		{
			ToolStripButton button = sender as ToolStripButton;

			// Clicking the already checked button does not reactivate its page.
			if (!button.Checked && button.Tag != null)
			{
				ActivatePage(button.Tag as string);
			}

			// Repaints so the tab renderer reflects the new checked state.
			this.toolStrip.Invalidate();
		}

		/// <summary>
		/// Activate a page.
		/// </summary>
		/// <param name="id">The page ID.</param>
		private void ActivatePage(string id)
		{
			// Selecting the current page again returns early, without sending OnLeave or OnSelect.
			if (this.activePage != null && (this.activePage as IPage).ID == id)
			{
				// page already active
				return;
			}

			this.UseWaitCursor = true;

			// check/uncheck the toolbar buttons
			this.SetToolbarCheckState(id);

			// save the splitter position of the old page
			int splitterPosition = this.SplitterPosition;

			// remember old page
			Control oldPage = this.activePage;

			// The splitter position was read above while the old page was still active, because
			// the SplitterPosition getter reads activePage.
			if (this.activePage != null)
			{
				(this.activePage as IPage).OnLeave();
				(this.activePage as IPage).Framework.SetStatusBar("", -1, false);
			}

			// new get page content control
			this.activePage = (this.Framework as Controller).FindPage(id);

			// FindPage may return null. Then no page is shown, but the old page is still hidden.
			if (this.activePage != null)
			{
				this.activePage.Parent = this;
				if (!this.Contains(this.activePage))
				{
					this.Container.Add(this.activePage);
				}
				this.activePage.Dock = DockStyle.Fill;
				this.activePage.Visible = true;
				this.activePage.BringToFront();

				// set splitter position of new active page
				if (splitterPosition != -1)
				{
					// The setter now applies to the new page, carrying the old page's position
					// over.
					this.SplitterPosition = splitterPosition;
				}

				(this.activePage as IPage).OnSelect();
			}

			// Because windows form sends there content holder control we need to manually hide
			// (it will unload and delete it if you don't)
			if (oldPage != null)
			{
				oldPage.Hide();
			}

			this.UseWaitCursor = false;
		}

		/// <summary>
		/// Checks the toolbar buttons.
		/// </summary>
		/// <param name="id">The page ID</param>
		private void SetToolbarCheckState(string id)
		{
			// Every item on the toolStrip must be a ToolStripButton, or this cast throws.
			foreach (ToolStripButton toolButton in this.toolStrip.Items)
			{
				if ((toolButton.Tag as string) != id)
				{
					toolButton.Checked = false;
				}
				else
				{
					if (toolButton is TabStripButton)
					{
						(toolButton as TabStripButton).TabSelected = true;
					}
					toolButton.Checked = true;
				}
			}
		}

		private void panelLine_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				// Gradient background
				if (e.ClipRectangle.Height > 0)
				{
					// LinearGradientBrush throws for a rectangle with zero width or height, so
					// empty clips are skipped.
					if (e.ClipRectangle.Width > 0)
					{
						Color topColor = ProfessionalColors.ImageMarginGradientBegin;
						Color bottomColor = ProfessionalColors.GripLight;
						System.Drawing.Drawing2D.LinearGradientMode gradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;

						using (LinearGradientBrush brush = new LinearGradientBrush(e.ClipRectangle, topColor, bottomColor, gradientMode))
						{
							e.Graphics.FillRectangle(brush, e.ClipRectangle);
						}
					}
				}
			}
			catch { }
		}

		#endregion

		#region Private data

		private Control activePage = null;

		private IFramework framework = null;
		private string caption = null;
		private string pageId = null;
		private bool isMainBar = false;
		private System.ComponentModel.IContainer components;
		private ToolStrip toolStrip;

		#endregion

		#region Windows generated constructor and Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PagesControl));
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			resources.ApplyResources(this.toolStrip, "toolStrip");
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.ShowItemToolTips = false;
			// 
			// PagesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.toolStrip);
			this.DoubleBuffered = true;
			this.Name = "PagesControl";
			this.Load += new System.EventHandler(this.PagesControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

    }

	#endregion
} // namespace CalvaTro.UI
