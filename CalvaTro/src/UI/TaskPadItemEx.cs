/*
 * Renders a white task-pad entry with an image at the top left, a bold title to its right, and a
 * set of clickable text links that wrap into rows under the title; it raises LinkClicked with a
 * link's id on mouse-down or Return. CalculateRects is the central layout step. Property setters,
 * link list changes, padding changes, Load and a debounced resize timer all call it. It stores the
 * image, title, link and selection rectangles that painting, HitTest and the mouse handlers then
 * read, and it sets the control's own Height to fit the content. Hover and keyboard focus are
 * tracked as link indices, with -1 meaning none. The mouse, key and focus handlers update these
 * indices and then call Refresh to repaint.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    [Localizable(true)]
    public class TaskPadItemEx : UserControl
    {
        #region Constants
        
        /// <summary>
        /// Vertical gap in pixels between the title and the first link row, and between link rows.
        /// </summary>
        private const int vSpace = 7;
        /// <summary>
        /// Horizontal spacing unit: links on one row are hSpace*2+2 = 16 pixels apart, and a
        /// separator sits hSpace pixels right of a link.
        /// </summary>
        private const int hSpace = 7;

        #endregion

        #region Private Members
        /// <summary>
        /// Limit on the absolute right edge a link row may reach before the next link wraps;
        /// CalculateRects uses the smaller of this and the layout width.
        /// </summary>
        private int maximumLinksWidth = 800;
        private Font titleFont;
        private Color titleColor = Color.Black;
        private Rectangle titleRect;
        private Rectangle imageRect;
        /// <summary>
        /// Content area grown on each side by Padding.Left - 4; it is the hot-track hover region
        /// and also bounds where separators are drawn.
        /// </summary>
        private Rectangle selectionRect;

        private Font linkFont;
        private Color linkColor = Color.FromArgb(0, 102, 204);
        private Font linkHoverFont;
        private Color linkHoverColor = Color.FromArgb(0, 90, 204);

        /// <summary>
        /// When null, layout still reserves a 32x32 slot for the image.
        /// </summary>
        private Bitmap imageMain;

        private string title = "<Title>";
        /// <summary>
        /// List order is the layout order, the Tab order, and the index space used by nHoverLink,
        /// nFocusLink and HitTestData.LinkIndex.
        /// </summary>
        private List<LinkItem> links = new List<LinkItem>();

        /// <summary>
        /// Index of the enabled link under the pointer, or -1; that link is drawn with the
        /// underlined hover font and colour.
        /// </summary>
        private int nHoverLink = -1;
        /// <summary>
        /// Index of the keyboard-focused link, or -1; mouse-down can set it to a disabled link, and
        /// GotFocus resets a missing or stale index to 0.
        /// </summary>
        private int nFocusLink = -1;

        /// <summary>
        /// Set by MouseEnter and MouseLeave; DrawBackground shows hot tracking only while it is
        /// true.
        /// </summary>
        private bool mouseIsInsideControl;
        /// <summary>
        /// When true, the gradient selection is painted while the pointer is inside selectionRect.
        /// </summary>
        private bool hotTrack;
        #endregion

        #region Events

        /// <summary>
        /// Handlers receive the id passed to AddLink, not the link's display text.
        /// </summary>
        public delegate void LinkClickedDelegate(string linkId);

        /// <summary>
        /// LinkClicked event.
        /// </summary>
        public event LinkClickedDelegate LinkClicked;

        #endregion

        #region Structs

        /// <summary>
        /// LinkIndex is meaningful only when Position is Link; otherwise it keeps its default of 0.
        /// </summary>
        public class HitTestData
        {
            public HitTestPosition Position;
            public int LinkIndex;
        }

        /// <summary>
        /// HitTest - used by MouseDown/MouseMove event handlers.
        /// </summary>
        public enum HitTestPosition
        {
            None,
            Image,
            Title,
            Link

        }

        /// <summary>
        /// Rect is filled in by CalculateRects in client coordinates, and painting and hit testing
        /// read it.
        /// </summary>
        private class LinkItem
        {
            private string text;
            private Rectangle rect;
            private string id;
            private bool enabled;

            /// <summary>
            /// New links start enabled, with placeholder text until AddLink sets it.
            /// </summary>
            public LinkItem()
            {
                text = "LinkItem";
                enabled = true;
            }

            public string Id
            {
                get { return id; }
                set { id = value; }
            }

            [Localizable(true)]
            public string Text
            {
                get { return text; }
                set { text = value; }
            }

            public Rectangle Rect
            {
                get { return rect; }
                set { rect = value; }
            }

            public bool Enabled
            {
                get { return enabled; }
                set { enabled = value; }
            }
        }

        #endregion
        
        #region Constructors

        /// <summary>
        /// Constructor. 
        /// </summary>
        public TaskPadItemEx()
        {
            // Creates the refresh timer and wires the paint, mouse, size and padding handlers
            // before the fonts below exist.
            InitializeComponent();

            this.GotFocus += new EventHandler(TaskPadItem_GotFocus);
            this.LostFocus += new EventHandler(TaskPadItem_LostFocus);

            titleFont = new Font("Verdana", 9.00f, FontStyle.Bold);

            linkFont = new Font("Verdana", 8.00f);
            // The hover font is the link font plus underline; the LinkFont setter rebuilds it to
            // keep the two in step.
            linkHoverFont = new Font(linkFont, linkFont.Style | FontStyle.Underline);

            // Docking to the top lets several items stack vertically, each with the height
            // CalculateRects gives it.
            this.Dock = DockStyle.Top;
        }
        #endregion

        #region Public Properties

        [Localizable(true)]
        [Category("Appearance")]
        public string Title
        {               
            get { return title; }
            // A new title can change the title width and so the link positions, hence the full
            // relayout.
            set
            {
                title = value;
                CalculateRects();
            }
        }

        [Category("Appearance")]
        public Font TitleFont
        {
            get { return titleFont; }
            set
            {
                titleFont = value;
                CalculateRects();
            }
        }

        [Category("Appearance")]
        public Color TitleColor
        {
            get { return titleColor; }
            set
            {
                titleColor = value;
                // Colour changes leave geometry unchanged, so a repaint is enough.
                this.Refresh();
            }
        }

        [Category("Appearance")]
        public Font LinkFont
        {
            get { return linkFont; }
            set
            {
                linkFont = value;
                // Rebuilt here so that hovered links keep matching the new font apart from the
                // underline.
                linkHoverFont = new Font(linkFont, linkFont.Style | FontStyle.Underline);
                CalculateRects();
            }
        }
        
        [Category("Appearance")]
        public Color LinkColor
        {
            get { return linkColor; }
            set
            {
                linkColor = value;
                this.Refresh();
            }
        }

        [Category("Appearance")]
        public Color LinkHoverColor
        {
            get { return linkHoverColor; }
            set
            {
                linkHoverColor = value;
                this.Refresh();
            }
        }

        [Category("Appearance")]
        public Bitmap ImageMain
        {
            get { return imageMain; }
            set
            {
                imageMain = value;
                // The image size sets imageRect, which moves the title and links horizontally.
                CalculateRects();
            }
        }

        [Category("Layout")]
        public int MaximumLinksWidth
        {
            get { return maximumLinksWidth; }
            // No relayout on set; the new limit takes effect at the next CalculateRects.
            set { maximumLinksWidth = value; }
        }

        [Category("Layout")]
        public bool HotTrack
        {
            get { return hotTrack; }
            // Takes effect at the next paint.
            set { hotTrack = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Duplicate ids are not checked; RemoveLink and EnableLink act only on the first match.
        /// </summary>
        public void AddLink(string id, string text)
        {
            TaskPadItemEx.LinkItem link = new LinkItem();
            link.Id = id;
            link.Text = text;
            links.Add(link);

            CalculateRects();
        }

        public void RemoveLink(string id)
        {
            for (int i = 0; i < links.Count; i++)
            {
                // String == compares by value, ordinally; when no id matches, the list is
                // unchanged but layout still reruns.
                if (links[i].Id == id)
                {
                    links.RemoveAt(i);
                    break;
                }
            }

            CalculateRects();
        }

        public void EnableLink(string id, bool enable)
        {
            for (int i = 0; i < links.Count; i++)
            {
                // Disabled links are drawn grey, never get the hover state, and raise no
                // LinkClicked.
                if (links[i].Id == id)
                {
                    links[i].Enabled = enable;
                    break;
                }
            }

            CalculateRects();
        }

        public void ClearLinks()
        {
            links.Clear();

            CalculateRects();
        }

        #endregion

        #region Paint Methods
 
        /// <summary>
        /// Builds a closed outline from four corner arcs, clockwise from the top left; each arc's
        /// bounding square has side 2*cornerRadius, so a radius of 2 uses 4x4 squares.
        /// </summary>
        internal static GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
            GraphicsPath roundedRect = new GraphicsPath();
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y + rect.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
            roundedRect.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
            roundedRect.AddArc(rect.X, rect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
            roundedRect.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
            roundedRect.CloseFigure();
            return roundedRect;
        }

        /// <summary>
        /// Called when painting the control.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">PaintEventArgs.</param>
        private void TaskPadItem_Paint(object sender, PaintEventArgs e)
        {
            // Anti-aliasing smooths the rounded selection outline; the draw order puts image,
            // title and links on top of the background.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            DrawBackground(e.Graphics);
            DrawMainImage(e.Graphics);
            DrawTitle(e.Graphics);
            DrawLinks(e.Graphics);
        }

        /// <summary>
        /// Virtual method. Draws the background of the control.
        /// </summary>
        /// <param name="g">Graphics.</param>
        protected virtual void DrawBackground(Graphics g)
        {
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);

            g.FillRectangle(Brushes.White, rect);

            if (HotTrack)
            {
                // A paint handler has no mouse arguments, so the screen position from
                // Control.MousePosition is converted to client coordinates.
                Point pt = this.PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y));

                if (mouseIsInsideControl)
                {
                    if (selectionRect.Contains(pt))
                        DrawGradientSelection(g);
                }
            }

        }

        /// <summary>
        /// Virtual method. Draws a hover rectangle. Called from DrawBackground.
        /// </summary>
        /// <param name="g">Graphics.</param>
        protected virtual void DrawGradientSelection(Graphics g)
        {
            // Hover highlighting is skipped on the design surface.
            if (this.DesignMode)
                return;

            Color borderColor = Color.FromArgb(218, 242, 252);
            Color topColor = Color.FromArgb(249, 253, 255);
            Color bottomColor = Color.FromArgb(237, 249, 255);

            // Vertical gradient from the lighter top colour to the bottom colour, inside a 1-pixel
            // border with a corner radius of 2.
            using (LinearGradientBrush brush = new LinearGradientBrush(selectionRect, topColor, bottomColor, LinearGradientMode.Vertical))
            using (Pen pen = new Pen(borderColor, 1.00f))
            using (GraphicsPath path = CreateRoundedRectanglePath(selectionRect, 2))
            {
                g.FillPath(brush, path);
                g.DrawPath(pen, path);
            }

        }

        /// <summary>
        /// Virtual method. Draws the main image.
        /// </summary>
        /// <param name="g">Graphics.</param>
        protected virtual void DrawMainImage(Graphics g)
        {
            if (imageMain != null)
            {
                // Drawn at its natural size from the top-left of imageRect; it is not scaled into
                // the rectangle.
                g.DrawImage(imageMain, imageRect.Left, imageRect.Top);
            }
        }

        /// <summary>
        /// Virtual method. Draws the title.
        /// </summary>
        /// <param name="g">Graphics.</param>
        protected virtual void DrawTitle(Graphics g)
        {
            // EndEllipsis truncates the title when CalculateRects has narrowed titleRect to fit
            // the layout.
            TextRenderer.DrawText(g, title, titleFont, titleRect, titleColor, TextFormatFlags.EndEllipsis);
        }

        /// <summary>
        /// Virtual method. Draws the links.
        /// </summary>
        /// <param name="g">Graphics.</param>
        protected virtual void DrawLinks(Graphics g)
        {
            for (int i = 0; i < links.Count; i++)
            {
                Rectangle rect = links[i].Rect;

                // The focus rectangle appears only while the control has focus; nFocusLink itself
                // persists across focus changes.
                if (this.Focused)
                {
                    if (i == nFocusLink)
                        ControlPaint.DrawFocusRectangle(g, rect);
                }

                if (links[i].Enabled)
                {
                    if (i == nHoverLink)
                        TextRenderer.DrawText(g, links[i].Text, linkHoverFont, rect, linkHoverColor, TextFormatFlags.EndEllipsis);
                    else
                        TextRenderer.DrawText(g, links[i].Text, linkFont, rect, linkColor, TextFormatFlags.EndEllipsis);
                }
                else
                {
                    TextRenderer.DrawText(g, links[i].Text, linkFont, rect, Color.Gray, TextFormatFlags.EndEllipsis);
                }

                // A separator follows each link except the last in the list; DrawSeparator does
                // not check whether the link ends a wrapped row.
                if (i != links.Count - 1) 
                    DrawSeparator(g, rect);
            }
        }

        /// <summary>
        /// Virtual method. Draws a vertical line right to the specified rectangle.
        /// </summary>
        /// <param name="g">Graphics.</param>
        /// <param name="rect">Rectangle.</param>
        protected virtual void DrawSeparator(Graphics g, Rectangle rect)
        {
            // The line sits 7 pixels right of the link and is inset 1 pixel top and bottom; white
            // at +7 and light grey at +8 leave 7 pixels before the next link, 16 in all.
            Point pt1 = new Point(rect.Right + hSpace, rect.Top + 1);
            Point pt2 = new Point(rect.Right + hSpace, rect.Bottom - 1);

            // Nothing is drawn when the line's lower end falls outside selectionRect.
            if (selectionRect.Contains(pt2))
            {
                g.DrawLine(Pens.White, pt1, pt2);
                pt1.X += 1;
                pt2.X += 1;
                g.DrawLine(Pens.LightGray, pt1, pt2);
            }
        }

        #endregion

        #region Misc Methods

        /// <summary>
        /// Called when control is resized.
        /// </summary>
        private void TaskPadItem_SizeChanged(object sender, EventArgs e)
        {
            // Disabling then enabling restarts the 50 ms interval, so a burst of SizeChanged
            // events yields one CalculateRects after resizing pauses.
            timerRefresh.Enabled = false;

            // supress multiple calls during resize
            timerRefresh.Enabled = true;
        }

        /// <summary>
        /// Called when padding is changed.
        /// </summary>
        private void TaskPadItem_PaddingChanged(object sender, EventArgs e)
        {
            CalculateRects();
        }

        private void TaskPadItem_Load(object sender, EventArgs e)
        {
            CalculateRects();
        }

        /// <summary>
        /// Calculates the rectangles of the elements. Must be called after the control
        /// was resized or any element's text, image or font changes.
        /// </summary>
        protected virtual void CalculateRects()
        {
            // Together with layout.Left = Padding.Left, the inflated selection's left edge always
            // lands at x = 4; for example, Padding.Left 10 gives an inflate of 6, and 10 - 6 = 4.
            int selectionInflate = Padding.Left - 4;
            // Content area inside the padding; its Height is replaced below once the links are
            // placed.
            Rectangle layout = new Rectangle(Padding.Left, Padding.Top, 0, 0);
            layout.Width = this.Width - layout.Left - Padding.Right;
            layout.Height = this.Height - layout.Top - Padding.Bottom;

            // Without an image, a 32x32 slot keeps the title and links at a fixed offset.
            imageRect = new Rectangle(
                layout.Left, 
                layout.Top,
                imageMain == null ? 32 : imageMain.Width,
                imageMain == null ? 32 : imageMain.Height);

            Size title_size = TextRenderer.MeasureText(title, titleFont);
            // The title starts 17 pixels right of the image; with Padding.Left 10 and a 32-pixel
            // image it starts at x = 59.
            titleRect = new Rectangle(imageRect.Right + 17, layout.Top, title_size.Width, title_size.Height);
            // Clipped so the title does not run past the right padding.
            titleRect.Width = Math.Min(title_size.Width, layout.Width - titleRect.Left);

            if (links.Count > 0)
            {
                int maxLinksWidth = Math.Min(maximumLinksWidth, layout.Width); 

                // The first link always starts a row under the title, aligned with the title's
                // left edge, whatever the width limit.
                Size link_size = TextRenderer.MeasureText(links[0].Text, linkFont);
                Rectangle rect = new Rectangle(titleRect.Left, titleRect.Bottom + vSpace, link_size.Width, link_size.Height);
                rect.Width = Math.Min(rect.Width, layout.Width - rect.Left);
                links[0].Rect = rect;

                for (int i = 1; i < links.Count; i++)
                {
                    link_size = TextRenderer.MeasureText(links[i].Text, linkFont);
                    // Wrap test on the next link's would-be right edge: with a limit of 800, a
                    // previous right edge of 700 and a width of 90, 700+16+90 = 806 > 800, so it
                    // starts a new row 7 pixels lower at the title's left.
                    if (rect.Right + hSpace * 2 + 2 + link_size.Width > maxLinksWidth)
                        rect = new Rectangle(titleRect.Left, rect.Bottom + vSpace, link_size.Width, link_size.Height);
                    else
                        rect = new Rectangle(rect.Right + hSpace * 2 + 2, rect.Top, link_size.Width, link_size.Height);

                    // Clipped to the layout's right edge; DrawLinks then ellipsizes the text.
                    rect.Width = Math.Min(rect.Width, layout.Width - rect.Left);
                    links[i].Rect = rect;
                }
            }

            if (links.Count > 0)
            {
                // With links, the content height runs from the layout top to the bottom of the
                // last link row.
                layout.Height = links[links.Count - 1].Rect.Bottom - layout.Top;
            }
            else
            {
                layout.Height = (imageMain == null ? 32 : imageMain.Height);
            }

            // Resizing here fires SizeChanged when the value changes, which restarts the debounce
            // timer.
            this.Height = Padding.Top + layout.Height + Padding.Bottom;
            
            // Built after the height update so the highlight covers the final content area.
            selectionRect = layout;
            selectionRect.Inflate(selectionInflate, selectionInflate);

            this.Refresh();
        }

        #endregion

        #region Mouse Handling
        /// <summary>
        /// Refresh timer tick. Used to supress multiple refreshes during resize.
        /// </summary>
        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            // One-shot: the timer disables itself after a single relayout.
            CalculateRects();
            timerRefresh.Enabled = false;
        }

        /// <summary>
        /// Called when mouse moves above control. Used to set the Hand cursor when
        /// mouse is above a link.
        /// </summary>
        private void TaskPadItem_MouseMove(object sender, MouseEventArgs e)
        {
            // Refreshing on every move lets the hot-track gradient follow the pointer, even when
            // the hovered link stays the same.
            HitTestData hitTest = this.HitTest(e.X, e.Y);

            if (hitTest.Position == HitTestPosition.Link)
            {
                if (links[hitTest.LinkIndex].Enabled)
                {
                    // Cursor and hover index change only when the pointer moves onto a different
                    // link.
                    if (nHoverLink != hitTest.LinkIndex)
                    {
                        nHoverLink = hitTest.LinkIndex;
                        this.Cursor = Cursors.Hand;
                    }
                }
                else
                {
                    // Hovering a disabled link clears any hover state and shows the arrow cursor.
                    nHoverLink = -1;
                    this.Cursor = Cursors.Arrow;
                }
            }
            else
            {
                if (nHoverLink != -1)
                {
                    nHoverLink = -1;
                    this.Cursor = Cursors.Arrow;
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// Called when user clicks on a link. Raises LinkClicked event.
        /// </summary>
        private void TaskPadItem_MouseDown(object sender, MouseEventArgs e)
        {
            HitTestData hitTest = this.HitTest(e.X, e.Y);

            if (hitTest.Position == HitTestPosition.Link)
            {
                // Any mouse button triggers this; the event fires before the focus index moves to
                // the clicked link.
                if (LinkClicked != null && links[hitTest.LinkIndex].Enabled) 
                    LinkClicked(links[hitTest.LinkIndex].Id);

                // Focus follows the click even onto a disabled link.
                nFocusLink = hitTest.LinkIndex;
                this.Refresh();
            }
        }

        private void TaskPadItem_MouseLeave(object sender, EventArgs e)
        {
            if (nHoverLink != -1)
            {
                nHoverLink = -1;
                this.Cursor = Cursors.Arrow;
            }

            // Stops DrawBackground painting the hover gradient on the next repaint.
            mouseIsInsideControl = false;

            this.Refresh();
        }

        private void TaskPadItem_MouseEnter(object sender, EventArgs e)
        {
            mouseIsInsideControl = true;
            
            this.Refresh();
        }

        /// <summary>
        /// Performs a hit test.
        /// </summary>
        /// <param name="x">X coordinate of the location to test.</param>
        /// <param name="y">Y coordinate of the location to test.</param>
        public virtual HitTestData HitTest(int x, int y)
        {
            // Later checks overwrite earlier ones, so a link wins over the title and the title
            // over the image; among overlapping links the last index wins.
            HitTestData data = new HitTestData();
            data.Position = HitTestPosition.None;

            if (imageMain != null)
            {
                if (imageRect.Contains(x, y))
                    data.Position = HitTestPosition.Image;
            }

            if (titleRect.Contains(x, y))
                data.Position = HitTestPosition.Title;

            for (int i = 0; i < links.Count; i++)
            {
                if (links[i].Rect.Contains(x, y))
                {
                    data.Position = HitTestPosition.Link;
                    data.LinkIndex = i;
                }
            }

            return data;
        }

        #endregion

        #region KeyHandling

        /// <summary>
        /// Returning true consumes the key so arrows and Tab move between links; stepping past
        /// either end sets -1 and passes the key to base, which lets focus leave the control.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Tab:
                case Keys.Right:
                case Keys.Down:
                    // With 3 links and nFocusLink 2, 2 < 2 fails, so focus resets to -1 and Tab
                    // goes to base.
                    if (nFocusLink < links.Count - 1)
                    {
                        nFocusLink++;
                        this.Refresh();

                        return true;
                    }
                    else
                        nFocusLink = -1;
                    break;

                case Keys.Return:
                    // Return triggers the focused enabled link but is not consumed, so base still
                    // processes it.
                    if (nFocusLink >= 0 && nFocusLink < links.Count)
                    {
                        if (LinkClicked != null && links[nFocusLink].Enabled)
                            LinkClicked(links[nFocusLink].Id);
                    }

                    break;

                case Keys.Left:
                case Keys.Up:
                // Back (8) has only bits already in Tab (9), so this label is the value Shift+Tab.
                case Keys.Shift | Keys.Back | Keys.Tab:
                    if (nFocusLink > 0)
                    {
                        nFocusLink--;
                        this.Refresh();

                        return true;
                    }
                    else
                        nFocusLink = -1;
                    break;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Focus Handling

        private void TaskPadItem_LostFocus(object sender, EventArgs e)
        {
            this.Refresh();
        }

        private void TaskPadItem_GotFocus(object sender, EventArgs e)
        {
            // Restores focus to the first link when none is set or the index is past the end after
            // removals.
            if (nFocusLink == -1 || nFocusLink >= links.Count)
            {
                nFocusLink = 0;
            }

            this.Refresh();
        }
        #endregion

        /// <summary>
        /// Container that owns the timer, so disposing it also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timerRefresh;

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != components)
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskPadItemEx));
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.timerRefresh.Interval = 50;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            this.BackColor = System.Drawing.Color.White;
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(100, 50);
            this.Name = "TaskPadItem";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.TaskPadItem_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TaskPadItem_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TaskPadItem_MouseMove);
            this.PaddingChanged += new System.EventHandler(this.TaskPadItem_PaddingChanged);
            this.MouseEnter += new System.EventHandler(this.TaskPadItem_MouseEnter);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TaskPadItem_Paint);
            this.MouseLeave += new System.EventHandler(this.TaskPadItem_MouseLeave);
            this.SizeChanged += new System.EventHandler(this.TaskPadItem_SizeChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
