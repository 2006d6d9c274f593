/*
 * Implements a paging toolbar control that tracks an item count, a page size, the derived page
 * count and a 1-based current page. The First, Previous, Next and Last buttons and the page text
 * box all move the page through the Position setter, which raises PositionChanged so the host can
 * load that page, then calls UpdateState to refresh the buttons. SetPosition moves the page
 * silently and clamps it, while SetStateControls and SetProgressState switch the bar between
 * query-running and idle states. The stop and details buttons only forward their clicks as
 * StopQueryClicked and QueryProgressDetailsClicked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using EventsBrowser.Data;

namespace EventsBrowser.MainControls
{
    /// <summary>
    /// Summary description for EventsNavigationBar.
    /// </summary>
    public class EventsNavigationBar : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Raised only by the Position setter for nonzero values; SetPosition changes the page
        /// without raising it.
        /// </summary>
        public event EventHandler PositionChanged;

        public event EventHandler QueryProgressDetailsClicked;

        public event EventHandler StopQueryClicked;

        /// <summary>
        /// Only the Count setter derives pagesCount from this field, so it must be positive before
        /// Count is assigned.
        /// </summary>
        private int pageSize;
        private long count;
        private long pagesCount;
        /// <summary>
        /// Page number starting at 1, with 0 meaning there are no pages.
        /// </summary>
        private long position;

        /// <summary>
        /// Every navigation click reads CanBeModified from this object and ignores the click when
        /// it is false.
        /// </summary>
        private IListUtils listUtils;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxValues;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnFirst;
        private System.Windows.Forms.ToolStripButton btnPreviouse;
        private System.Windows.Forms.ToolStripSeparator separator1;
        private System.Windows.Forms.ToolStripLabel lblPage;
        private System.Windows.Forms.ToolStripTextBox edPage;
        private System.Windows.Forms.ToolStripLabel lblOf;
        private System.Windows.Forms.ToolStripLabel lblTotalPagesNo;
        private System.Windows.Forms.ToolStripSeparator separator2;
        private System.Windows.Forms.ToolStripButton btnNext;
        private System.Windows.Forms.ToolStripButton btnLast;
        private System.Windows.Forms.ToolStripSeparator separator3;
        private System.Windows.Forms.ToolStripButton btnStopQuery;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripProgressBar progressBarQueryExecution;
        private System.Windows.Forms.ToolStripButton btnClickForDetails;

        public EventsNavigationBar()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Assigning a renderer overrides the System RenderMode set by the designer.
            toolStrip.Renderer = new SysRenderer();

            // PageSize must be set before Count, because Count divides by it and PageSize does not
            // recompute the page count.
            this.PageSize = 1000;
            // With 1000 items at 1000 per page this gives one page, while Position stays 0 until
            // it is set.
            this.Count = 1000;
        }

        /// <summary>
        /// To change the page size later, assign Count again afterwards so that pagesCount and the
        /// label follow.
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }

            set
            {
                pageSize = value;
            }
        }

        public long Position
        {
            get { return position; }

            set
            {
                position = value;
                // Setting 0 (no pages) refreshes the buttons without raising PositionChanged.
                // Values are not clamped here, so Previous and Next rely on UpdateState disabling
                // them at the ends.
                if (position != 0)
                {
                    // The event is raised before UpdateState, so handlers still see the previous
                    // button states and page text.
                    OnPositionChanged();
                }
                UpdateState();
            }
        }

        private void OnPositionChanged()
        {
            if (PositionChanged != null)
            {
                // Handlers receive null EventArgs and must not dereference it.
                PositionChanged(this, null);
            }
        }

        /// <summary>
        /// Like the other raisers, this passes null EventArgs and does nothing when there are no
        /// subscribers.
        /// </summary>
        private void OnQueryProgressDetailsClicked()
        {
            if (QueryProgressDetailsClicked != null)
            {
                QueryProgressDetailsClicked(this, null);
            }
        }

        private void OnStopQueryClicked()
        {
            if (StopQueryClicked != null)
            {
                StopQueryClicked(this, null);
            }
        }

        public long Count
        {
            get { return count; }

            set
            {
                count = value;
                // Ceiling division: 2500 items at 1000 per page gives 2 + 1 = 3 pages, and 0 items
                // gives 0 pages. A PageSize of 0 throws DivideByZeroException here.
                pagesCount = count / pageSize + (count % pageSize > 0 ? 1 : 0);
                // The label shows the page count, not the item count.
                lblTotalPagesNo.Text = FormatUtils.FormatNumber(pagesCount);
            }
        }

        public IListUtils ListUtils
        {
            get { return listUtils; }

            set { listUtils = value; }
        }

        /// <summary>
        /// While this is false, UpdateState returns without touching the buttons or the page box.
        /// </summary>
        private bool isEnabled = true;

        public void UpdateState()
        {
            if (!isEnabled)
            {
                return;
            }

            // With 3 pages and Position 3, Next and Last are disabled while First and Previous
            // stay enabled.
            btnFirst.Enabled = pagesCount > 1 && !(this.Position == 1);

            // Previous needs at least one page before the current one, so it is disabled on page 1
            // and whenever Position is 0.
            btnPreviouse.Enabled = pagesCount > 0 && this.Position > 1;

            // With 3 pages and Position 2, the test 3 > 3 is false, so Next stays enabled; on page
            // 3 it becomes 4 > 3 and Next is disabled.
            btnNext.Enabled = pagesCount > 0 && !(this.Position + 1 > pagesCount);

            btnLast.Enabled = pagesCount > 0 && !(this.Position == pagesCount);

            // This overwrites anything typed but not yet committed in the page box.
            edPage.Text = this.Position.ToString();
        }

        public void SetPosition(int position)
        {
            // This writes the field directly, so it never raises PositionChanged. With no pages a
            // non-positive value becomes 0, otherwise 1.
            if (position <= 0)
            {
                this.position = pagesCount > 0 ? (long) 1 : 0;
            }
            else if (position > pagesCount)
            {
                // With 3 pages, a request for page 7 is stored as 3.
                this.position = pagesCount;
            }
            else
            {
                this.position = position;
            }

            UpdateState();
        }

        private void btnFirst_Click(object sender, System.EventArgs e)
        {
            // ListUtils must be assigned before the buttons are used, or this throws
            // NullReferenceException.
            if (ListUtils.CanBeModified)
                this.Position = 1;
        }

        private void btnLast_Click(object sender, System.EventArgs e)
        {
            // With no pages this sets Position to 0, which refreshes the buttons without raising
            // PositionChanged.
            if (ListUtils.CanBeModified)
                this.Position = pagesCount;
        }

        private void btnPreviouse_Click(object sender, System.EventArgs e)
        {
            // The decrement goes through the setter, so it raises PositionChanged and refreshes
            // the buttons.
            if (ListUtils.CanBeModified)
                this.Position--;
        }

        private void btnNext_Click(object sender, System.EventArgs e)
        {
            if (ListUtils.CanBeModified)
                this.Position++;
        }

        private void UpdatePositionFromText(object sender, EventArgs e)
        {
            try
            {
                Position = Convert.ToInt32(edPage.Text);
            }
            catch
            {
            }
        }

        private void edPage_Leave(object sender, EventArgs e)
        {
            // Leaving the box discards any uncommitted typing and shows the committed page again.
            edPage.Text = Position.ToString();
        }

        private void edPage_KeyDown(object sender, KeyEventArgs e)
        {
            // Editing and caret keys return early so the digit filter below does not suppress
            // them.
            if (e.KeyCode == Keys.Left ||
                e.KeyCode == Keys.Right ||
                e.KeyCode == Keys.Home ||
                e.KeyCode == Keys.End ||
                e.KeyCode == Keys.Back ||
                e.KeyCode == Keys.Delete)
            {
                return;
            }

            if (e.KeyCode == Keys.Return)
            {
                try
                {
                    // Empty or unparsable text leaves the position unchanged. MaxLength 8 keeps
                    // typed digits within Int32.
                    int page = Convert.ToInt32(edPage.Text);

                    // With 3 pages, typing 9 gives Max(1, Min(9, 3)) = 3, and typing 0 gives
                    // Max(1, 0) = 1. With 0 pages the result is 0, so no event is raised.
                    Position = Math.Max(pagesCount > 0 ? 1 : 0, Math.Min(page, pagesCount));
                }
                catch { }

                // Enter is consumed once the typed page has been committed.
                e.SuppressKeyPress = true;
            }

            // Any key outside the top-row and keypad digit ranges, such as letters or a minus
            // sign, has its key press suppressed.
            if ((e.KeyCode < Keys.NumPad0) || (e.KeyCode > Keys.NumPad9))
            {
                if ((e.KeyCode < Keys.D0) || (e.KeyCode > Keys.D9))
                {
                    e.SuppressKeyPress = true;
                }
            }

            // Shift with a top-row digit produces a symbol, so it is blocked.
            if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9 && e.Shift)
            {
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Call with true when a query starts, so no page change can be requested while it runs.
        /// </summary>
        public void SetStateControls(bool queryrunning)
        {
            // This ignores page bounds, so after a query ends UpdateState is what disables the
            // buttons that cannot move.
            btnFirst.Enabled = !queryrunning;
            btnNext.Enabled = !queryrunning;
            btnPreviouse.Enabled = !queryrunning;
            btnLast.Enabled = !queryrunning;
            edPage.Enabled = !queryrunning;
        }

        /// <summary>
        /// The stop button is enabled, the details button shows its image and the progress bar is
        /// visible only while a query runs. The details text switches between the two resource
        /// messages.
        /// </summary>
        public void SetProgressState(bool queryrunning)
        {
            btnStopQuery.Enabled = queryrunning;
            btnClickForDetails.Text = queryrunning ? Properties.Resources.QueryInExecutionMessage : Properties.Resources.QueryFinishedMessage;
            btnClickForDetails.DisplayStyle = queryrunning ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text;

            progressBarQueryExecution.Visible = queryrunning;
        }

        internal void SetProgress(int value)
        {
            // ToolStripProgressBar throws ArgumentOutOfRangeException outside Minimum..Maximum,
            // which defaults to 0..100.
            progressBarQueryExecution.Value = value;
        }

        /// <summary>
        /// Turns a click on the details button into QueryProgressDetailsClicked for the host.
        /// </summary>
        private void btnClickForDetails_Click(object sender, EventArgs e)
        {
            OnQueryProgressDetailsClicked();
        }

        /// <summary>
        /// The bar does not stop anything itself; it only raises StopQueryClicked for the host.
        /// </summary>
        private void btnStopQuery_Click(object sender, EventArgs e)
        {
            OnStopQueryClicked();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components and is disposed together with the
            // control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The order of the tool strip items gives the left-to-right layout; the progress bar and
        /// the details button are right-aligned, so they group at the far end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventsNavigationBar));
            this.toolStripComboBoxValues = new System.Windows.Forms.ToolStripComboBox();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnFirst = new System.Windows.Forms.ToolStripButton();
            this.btnPreviouse = new System.Windows.Forms.ToolStripButton();
            this.separator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblPage = new System.Windows.Forms.ToolStripLabel();
            this.edPage = new System.Windows.Forms.ToolStripTextBox();
            this.lblOf = new System.Windows.Forms.ToolStripLabel();
            this.lblTotalPagesNo = new System.Windows.Forms.ToolStripLabel();
            this.separator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnNext = new System.Windows.Forms.ToolStripButton();
            this.btnLast = new System.Windows.Forms.ToolStripButton();
            this.separator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnStopQuery = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.progressBarQueryExecution = new System.Windows.Forms.ToolStripProgressBar();
            this.btnClickForDetails = new System.Windows.Forms.ToolStripButton();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripComboBoxValues
            // 
            this.toolStripComboBoxValues.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBoxValues.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.toolStripComboBoxValues.Items.AddRange(new object[] {
            "0 seconds(disabled)",
            "30 seconds",
            "1 minute",
            "5 minutes",
            "10 minutes",
            "15 minutes",
            "30 minutes"});
            this.toolStripComboBoxValues.Name = "toolStripComboBoxValues";
            this.toolStripComboBoxValues.Size = new System.Drawing.Size(121, 21);
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnFirst,
            this.btnPreviouse,
            this.separator1,
            this.lblPage,
            this.edPage,
            this.lblOf,
            this.lblTotalPagesNo,
            this.separator2,
            this.btnNext,
            this.btnLast,
            this.separator3,
            this.btnStopQuery,
            this.toolStripSeparator1,
            this.progressBarQueryExecution,
            this.btnClickForDetails});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.Size = new System.Drawing.Size(696, 30);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip";
            // 
            // btnFirst
            // 
            this.btnFirst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFirst.Image = ((System.Drawing.Image)(resources.GetObject("btnFirst.Image")));
            this.btnFirst.Name = "btnFirst";
            this.btnFirst.RightToLeftAutoMirrorImage = true;
            this.btnFirst.Size = new System.Drawing.Size(23, 27);
            this.btnFirst.Text = "Move first";
            this.btnFirst.Click += new System.EventHandler(this.btnFirst_Click);
            // 
            // btnPreviouse
            // 
            this.btnPreviouse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPreviouse.Image = ((System.Drawing.Image)(resources.GetObject("btnPreviouse.Image")));
            this.btnPreviouse.Name = "btnPreviouse";
            this.btnPreviouse.RightToLeftAutoMirrorImage = true;
            this.btnPreviouse.Size = new System.Drawing.Size(23, 27);
            this.btnPreviouse.Text = "Move previous";
            this.btnPreviouse.Click += new System.EventHandler(this.btnPreviouse_Click);
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            this.separator1.Size = new System.Drawing.Size(6, 30);
            // 
            // lblPage
            // 
            this.lblPage.Name = "lblPage";
            this.lblPage.Size = new System.Drawing.Size(34, 27);
            this.lblPage.Text = " Page";
            this.lblPage.ToolTipText = "Total number of items";
            // 
            // edPage
            // 
            this.edPage.AccessibleName = "Position";
            this.edPage.AutoSize = false;
            this.edPage.MaxLength = 8;
            this.edPage.Name = "edPage";
            this.edPage.Size = new System.Drawing.Size(50, 21);
            this.edPage.Text = "0";
            this.edPage.ToolTipText = "Current position";
            this.edPage.Leave += new System.EventHandler(this.edPage_Leave);
            this.edPage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edPage_KeyDown);
            // 
            // lblOf
            // 
            this.lblOf.Name = "lblOf";
            this.lblOf.Size = new System.Drawing.Size(17, 27);
            this.lblOf.Text = "of";
            this.lblOf.ToolTipText = "Total number of pages";
            // 
            // lblTotalPagesNo
            // 
            this.lblTotalPagesNo.Name = "lblTotalPagesNo";
            this.lblTotalPagesNo.Size = new System.Drawing.Size(13, 27);
            this.lblTotalPagesNo.Text = "0";
            this.lblTotalPagesNo.ToolTipText = "Total number of pages";
            // 
            // separator2
            // 
            this.separator2.Name = "separator2";
            this.separator2.Size = new System.Drawing.Size(6, 30);
            // 
            // btnNext
            // 
            this.btnNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNext.Image = ((System.Drawing.Image)(resources.GetObject("btnNext.Image")));
            this.btnNext.Name = "btnNext";
            this.btnNext.RightToLeftAutoMirrorImage = true;
            this.btnNext.Size = new System.Drawing.Size(23, 27);
            this.btnNext.Text = "Move next";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnLast
            // 
            this.btnLast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnLast.Image = ((System.Drawing.Image)(resources.GetObject("btnLast.Image")));
            this.btnLast.Name = "btnLast";
            this.btnLast.RightToLeftAutoMirrorImage = true;
            this.btnLast.Size = new System.Drawing.Size(23, 27);
            this.btnLast.Text = "Move last";
            this.btnLast.Click += new System.EventHandler(this.btnLast_Click);
            // 
            // separator3
            // 
            this.separator3.Name = "separator3";
            this.separator3.Size = new System.Drawing.Size(6, 30);
            // 
            // btnStopQuery
            // 
            this.btnStopQuery.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStopQuery.Image = global::EventsBrowser.Properties.Resources.stop;
            this.btnStopQuery.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnStopQuery.Name = "btnStopQuery";
            this.btnStopQuery.Size = new System.Drawing.Size(23, 27);
            this.btnStopQuery.Text = "Stop Query";
            this.btnStopQuery.Click += new System.EventHandler(this.btnStopQuery_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 30);
            // 
            // progressBarQueryExecution
            // 
            this.progressBarQueryExecution.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.progressBarQueryExecution.Margin = new System.Windows.Forms.Padding(1, 3, 20, 2);
            this.progressBarQueryExecution.Name = "progressBarQueryExecution";
            this.progressBarQueryExecution.Size = new System.Drawing.Size(100, 25);
            // 
            // btnClickForDetails
            // 
            this.btnClickForDetails.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnClickForDetails.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnClickForDetails.Image = global::EventsBrowser.Properties.Resources.fSEARCH_00;
            this.btnClickForDetails.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClickForDetails.Name = "btnClickForDetails";
            this.btnClickForDetails.Size = new System.Drawing.Size(226, 27);
            this.btnClickForDetails.Text = "Query in execution. Click here for details.";
            this.btnClickForDetails.Click += new System.EventHandler(this.btnClickForDetails_Click);
            // 
            // EventsNavigationBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip);
            this.Name = "EventsNavigationBar";
            this.Size = new System.Drawing.Size(696, 30);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    /// <summary>
    /// Professional-style renderer assigned to the tool strip by the constructor.
    /// </summary>
    internal class SysRenderer : ToolStripProfessionalRenderer
    {
        public SysRenderer()
        {
            // Square corners instead of the professional renderer's rounded ones.
            this.RoundedEdges = false;
        }


    }

}
