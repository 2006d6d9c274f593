/*
 * A collapsible dashboard panel: a tool strip header with an optional image, a title label and an
 * expand/collapse button sits above a white client panel where callers add their controls.
 * Clicking the button, or setting Expanded, goes through Expand, which saves the full height,
 * shrinks the panel to the header and swaps the button icon, then later restores that height.
 * RealHeight reports how much vertical room a layout should reserve, and when collapsed it also
 * counts Dependencies, the panels placed under this one. Painting fills the background, then draws
 * a dark outer border and, for Valid or Error, a tinted inner border below the header.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using static CalvaTro.UI.ToolStrips.DisplayInformation;

namespace CalvaTro.UI
{
    /// <summary>
    /// This is a very simple container that displays a title and allows collapsing and expanding.
    /// 
    /// It is used in the Administration Aplications within the Dashboard.
    /// </summary>
    [ToolboxItem(false)]
    [Serializable]
    public partial class DashboardPanel : UserControl
    {
        private const int ySpace = 7;   // How much space to introduce between panels.
        private bool    expanded;       // Default is expanded.
        private int     coloumnSpan;    // To know how many coloumns this panel takes.
        private int     expandedHeight; // To preserve this value before collapsing.
        private List<DashboardPanel> dependencies;  // Panels positioned under this one.
        private BorderType border;      // If this panel has no ok or error
        //--------------------------------------------------------------------
        /// <summary>
        /// Defaul constructor for the panel.
        /// </summary>
        public DashboardPanel()
        {
            // InitializeComponent must run first so the header controls exist and Height holds the
            // designer size, which becomes the first saved expanded height.
            InitializeComponent();               
            coloumnSpan    = 1;
            expanded       = true;
            expandedHeight = this.Height;
            // The panel itself is skipped by Tab, and the header strip never moves items into an
            // overflow menu, so the expand button stays visible.
            this.TabStop = false;
            toolStrip.CanOverflow = false;
        }
        //--------------------------------------------------------------------
        /// <summary>
        /// Indicates the number of coloumns that this item will fill.
        /// </summary>
        public int ColoumnSpan
        {
            set
            { 
                // Values of zero or below are clamped to 1, so 0 and -3 both give a span of 1.
                if (value <= 1)
                    coloumnSpan = 1;
                else
                    coloumnSpan = value;
            }
            get
            {
                return coloumnSpan;
            }
        }
        //------------------------------------------------------------------
        /// <summary>
        /// Gets or sets if this panel will expanded or not.
        /// </summary>
        public bool Expanded
        {
            get
            {
                return expanded;
            }
            set
            {
                // Going through Expand keeps the height and the button icon in step with the flag.
                Expand(value);
            }
        }
        //--------------------------------------------
        [Localizable(true)]
        public string Title
        {
            get
            {
                return toolStripTitle.Text;
            }
            set
            {
                toolStripTitle.Text = value;
            }
        }
        //--------------------------------------------
        public new Image Image
        {
            get
            {
                return toolStripImage.Image;
            }
            set
            {
                // The image is shown by the header's image label, to the left of the title.
                toolStripImage.Image = value;
            }
        }
        //-----------------------------------------------------------
        /// <summary>
        /// This is the real height to use when the dashboard needs to arrange the ui.
        /// 
        /// Dont confuse it with Height.
        /// </summary>
        public int RealHeight
        {
            get
            {
                // An expanded panel reports only its own height, and its dependencies are not
                // counted.
                if (Expanded)
                    return this.Height;
                
                // When collapsed, this adds up the dependents' RealHeight, recursively, plus one
                // ySpace gap between each pair. For example, dependents of 100 and 80 give 100 +
                // 80 + 7 = 187.
                int dependencieHeight=0;
                if (dependencies != null && dependencies.Count > 0)
                {
                    foreach (DashboardPanel item in dependencies)
                        dependencieHeight += item.RealHeight;

                    dependencieHeight += (dependencies.Count - 1) * ySpace;
                }
                    

                // The larger of that sum and the collapsed height wins. In the example, max(187,
                // 25) = 187, and with no dependents the result is just the header height.
                return Math.Max(dependencieHeight, this.Height);
            }
        }
        //-----------------------------------------------------------
        /// <summary>
        /// The panels that are positioned under this one.
        /// </summary>
        public List<DashboardPanel> Dependencies
        {
            get
            {
                // The list is created lazily, so the getter never returns null, even after null
                // was assigned through the setter. RealHeight reads the field directly and checks
                // for null itself.
                if (dependencies == null)
                    dependencies = new List<DashboardPanel>();
                return dependencies;
            }
            set
            {
                dependencies = value;
            }
        }
        //-----------------------------------------------------------
        [Category("Appearance")]
        public BorderType Border
        {
            get
            {
                return border;
            }
            set
            {
                border = value;
                // Repaints at once so the new inner border shows.
                Refresh();
            }
        }
        //-----------------------------------------------------------
        private void DashboardPanel_Paint(object sender, PaintEventArgs e)
        {
            // Order matters because each step paints over the previous one: the white fill comes
            // first and the inner border last.
            DrawBackground(e.Graphics);
            DrawBorder(e.Graphics);
            DrawInnerBorder(e.Graphics);
        }
        //-----------------------------------------------------------
        private void DrawInnerBorder(Graphics g)
        {
            // This is the area below the header strip, inset from the outer border. With the
            // designer size 307 x 237 and the strip ending at 25 it is (1, 25, 304, 210), and
            // Inflate(-1, -1) makes it (2, 26, 302, 208).
            Rectangle r = new Rectangle(1,
                                        toolStrip.Bottom,
                                        this.Width - 3, 
                                        this.Height - toolStrip.Bottom - 2);
            r.Inflate(-1, -1);
            // Valid draws a light green 3-pixel frame and Error a light red one; any other value
            // draws nothing.
            if (border == BorderType.Valid)
            {
                using (Pen p = new Pen(Color.FromArgb(234, 255, 234)))
                {
                    p.Width = 3;
                    g.DrawRectangle(p, r);
                    g.DrawRectangle(p, r);
                }
            }
            else if (border == BorderType.Error)
            {
                using (Pen p = new Pen(Color.FromArgb(255, 225, 226)))
                {
                    p.Width = 3;
                    g.DrawRectangle(p, r);

                }
            }
        }
        //-----------------------------------------------------------
        private void DrawBackground(Graphics g)
        {
            Rectangle r = new Rectangle(0,
                                        0,
                                        this.Width,
                                        this.Height);
            // Fills the whole control white, covering anything painted before.
            g.FillRectangle(Brushes.White, r);
        }
        //-----------------------------------------------------------
        private void DrawBorder(Graphics g)
        {
            // Width and height are reduced by 1 because a GDI+ outline covers one pixel more than
            // the rectangle size, and this keeps the right and bottom edges inside the control.
            Rectangle r = new Rectangle(0, 
                                        0, 
                                        this.Width - 1, 
                                        this.Height - 1);
            using (Pen p = new Pen(ColorTable.BorderDark))
            {
                g.DrawRectangle(p, r);
            }
        }
        //-----------------------------------------------------------
        private void DashboardPanel_Layout(object sender, LayoutEventArgs e)
        {
            // Repaints on every layout pass so the borders follow size and header changes.
            this.Refresh();
        }
        //-----------------------------------------------------------
        private void Expand(bool expand)
        {
            bool wasExpanded = expanded;
            expanded = expand;
            if (expand == false)
            {   
                // The current height is saved before shrinking. Setting Expanded to false while
                // already collapsed keeps the previously saved height.
                if (wasExpanded)
                    expandedHeight = Height;
                // The collapsed height equals the header strip, so only the title bar stays
                // visible.
                Height = toolStrip.Height;
                toolStripExpand.Image = Properties.Resources.expand16;
            }
            else
            {
                // Restores the height saved at the last collapse, or the construction-time height
                // if the panel was never collapsed.
                Height = expandedHeight;
                toolStripExpand.Image = Properties.Resources.collapse16;
            }
        }
        //-----------------------------------------------------------
        private void DashboardPanel_Load(object sender, EventArgs e)
        {
            // The header strip gets its custom renderer once the control loads.
            toolStrip.Renderer = new DashboardPanelHeaderRenderer();
        }
        //-----------------------------------------------------------
        private void btnExpand_Click(object sender, EventArgs e)
        {
            // Toggles the current state.
            Expand(!Expanded);
        }

        private void DashboardPanel_Resize(object sender, EventArgs e)
        {
            // Stretches the title label, whose AutoSize is off, across the space left beside the
            // placeholder and the expand button. With the strip at 307 pixels this gives 307 - 10
            // - 23 - 1 = 273.
            toolStripTitle.Width = toolStrip.Width - toolStripPlaceHolder.Width - toolStripExpand.Width - 1;
        }
    }
}
