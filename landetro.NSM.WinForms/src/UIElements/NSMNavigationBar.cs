/*
 * Paging toolbar: Count and PageSize give the number of pages, Position holds the current page
 * (1-based, 0 when there are no pages), and UpdateState enables the first/previous/next/last
 * buttons and fills the page box from them. The buttons and the Return key in the page box change
 * Position, which raises PositionChanged for any nonzero page; SetPosition clamps the page without
 * raising it. Separate methods show a running query through the progress bar, stop and details
 * buttons, and forward their clicks as StopQueryClicked and QueryProgressDetailsClicked.
 */
using System;
using System.Windows.Forms;

namespace landetro.NSM.UIElements
{
    public partial class NSMNavigationBar : UserControl
    {
        private int pageSize;
        public event EventHandler PositionChanged;
        public event EventHandler QueryProgressDetailsClicked;
        public event EventHandler StopQueryClicked;
        private long count;
        private long pagesCount;

        public NSMNavigationBar()
        {
            InitializeComponent();
            toolStrip.Renderer = new SysRenderer();
            // PageSize must be set before Count, because the Count setter divides by it; a zero
            // page size would throw there.
            PageSize = 1000;
            Count = 1000;
        }

        /// <summary>
        /// Changing the page size does not recompute the page count; assign Count again afterwards.
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
            }
        }

        private long position;
        public long Position
        {
            get { return position; }
            set
            {
                position = value;
                // Position 0 means no page, so listeners are not told about it, but the buttons
                // are still refreshed.
                if (position != 0)
                {
                    OnPositionChanged();
                }
                UpdateState();
            }
        }

        private void OnPositionChanged()
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, null);
            }

        }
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
            { StopQueryClicked(this, null); }

        }
        public long Count
        {
            get { return count; }
            set
            {
                count = value;
                // The page count rounds up: 2500 rows at 1000 per page give 2 + 1 = 3 pages, and 0
                // rows give 0 pages.
                pagesCount = count / pageSize + ((count % pageSize) > 0 ? 1 : 0);
            }
        }

        private bool isEnabled = true;
        public void UpdateState()
        {
            if (isEnabled)
            {
                // With 3 pages and Position 1, First and Previous are disabled, while Next (1 + 1
                // <= 3) and Last are enabled; with a single page, First stays disabled.
                btnFirst.Enabled = (pagesCount > 1) && Position != 1;
                btnPreviouse.Enabled = (pagesCount > 0) && Position > 1;
                btnNext.Enabled = (pagesCount > 0) && (Position + 1 <= pagesCount);
                btnLast.Enabled = (pagesCount > 0) && Position != pagesCount;
                edPage.Text = Position.ToString();
            }
        }

        /// <summary>
        /// Clamps to 1..pagesCount (0 when there are no pages) and updates the display without
        /// raising PositionChanged, unlike the Position setter.
        /// </summary>
        public void SetPosition(int position)
        {
            if (position <= 0)
            {
                this.position = pagesCount > 0 ? 1 : 0;
            }
            else if (position > pagesCount)
            {
                this.position = pagesCount;
            }
            else
            {
                this.position = position;
            }
            UpdateState();
        }
        private void btnFirst_Click(object sender, EventArgs e)
        {
            Position = 1;
        }

        private void btnLast_Click(object sender, EventArgs e)
        {
            Position = pagesCount;
        }

        /// <summary>
        /// Previous and Next step by one without clamping; they rely on UpdateState disabling the
        /// button at either end.
        /// </summary>
        private void btnPreviouse_Click(object sender, EventArgs e)
        {
            Position--;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            Position++;
        }

        private void UpdatePositionFromText(object sender, EventArgs e)
        {
            try
            {
                var pos = Convert.ToInt32(edPage.Text);
                Position = pos;
            }
            catch
            {
            }
        }

        private void edPage_Leave(object sender, EventArgs e)
        {
            // Discards text typed but not confirmed with Return, and shows the current page again.
            edPage.Text = Position.ToString();
        }

        private void edPage_KeyDown(object sender, KeyEventArgs e)
        {
            // Cursor and delete keys pass through untouched so the number can be edited.
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Home || e.KeyCode == Keys.End || e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
            {
                return;
            }
            if (e.KeyCode == Keys.Return)
            {
                try
                {
                    var pos = Convert.ToInt32(edPage.Text);
                    // The typed page is clamped: with 3 pages, "7" gives 3 and "0" gives 1.
                    // Non-numeric or too large text makes Convert throw; the error is swallowed
                    // and Position stays as it was.
                    Position = Math.Max(pagesCount > 0 ? 1 : 0, Math.Min(pos, pagesCount));
                }
                catch
                {
                }
                // Keeps the Return keystroke from being passed on to the text box as a character.
                e.SuppressKeyPress = true;
            }

            // Only Keys.NumPad0..NumPad9 and Keys.D0..D9 pass. Any other key is suppressed, except
            // the editing keys let through above.
            if (((int)e.KeyCode) < (int)Keys.NumPad0 || ((int)e.KeyCode) > (int)Keys.NumPad9)
            {
                if (((int)e.KeyCode) < (int)Keys.D0 || ((int)e.KeyCode) > (int)Keys.D9)
                {
                    e.SuppressKeyPress = true;
                }
            }

            // Shift with a top-row digit would type a symbol, so that combination is blocked too.
            if (((int)e.KeyCode) >= (int)Keys.D0 && ((int)e.KeyCode) <= (int)Keys.D9 && e.Shift)
            {
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Turning the controls back on enables all four buttons whatever the page; call
        /// UpdateState afterwards to restore the page-dependent state.
        /// </summary>
        public void SetStateControls(bool queryrunning)
        {
            btnFirst.Enabled = !queryrunning;
            btnNext.Enabled = !queryrunning;
            btnPreviouse.Enabled = !queryrunning;
            btnLast.Enabled = !queryrunning;

            edPage.Enabled = !queryrunning;
        }

        public void SetProgressState(bool queryrunning)
        {
            btnStopQuery.Enabled = queryrunning;
            // The details button shows its text only while a query runs; otherwise it shows just
            // its image.
            btnClickForDetails.DisplayStyle = ((queryrunning == true) ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image);
            progressBarQueryExecution.Visible = queryrunning;
        }

        internal void SetProgress(int value)
        {
            // ToolStripProgressBar.Value throws ArgumentOutOfRangeException outside
            // Minimum..Maximum, which is 0..100 unless changed.
            progressBarQueryExecution.Value = value;
        }

        private void btnClickForDetails_Click(object sender, EventArgs e)
        {
            OnQueryProgressDetailsClicked();
        }

        private void btnStopQuery_Click(object sender, EventArgs e)
        {
            OnStopQueryClicked();
        }

    }
    class SysRenderer : ToolStripProfessionalRenderer
    {
        public SysRenderer()
        {
            // Gives square corners instead of the professional renderer's rounded toolstrip edges.
            this.RoundedEdges = false;
        }

    }
}
