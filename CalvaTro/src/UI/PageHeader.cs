/*
 * Paints a page header by hand: an image at the top left, a large title beside it and a wrapped
 * description below, over a plain or image background. CalculateRects measures the text and lays
 * out the three rectangles that the Draw methods read, then fits the control's height to the
 * description and repaints. Setting the title, the fonts or the description, changing the padding,
 * and resizing all lead to CalculateRects, the last through a short timer so that a burst of
 * resizes gives one recalculation. The four Draw methods are virtual, so a subclass can change how
 * each part is painted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    /// <summary>
    /// It is a user control that displays a page header that is normally found in the Dashboards of the Administration
    /// Applications.
    /// </summary>
    public class PageHeader : UserControl
    {
        protected const int vSpace = 5;
        protected const int hSpace = 5;
        /// <summary>
        /// Upper limit in pixels for the description's height; longer text is cut off with an
        /// ellipsis.
        /// </summary>
        protected int maxHeight = 37;
        private IContainer components;
        private System.Windows.Forms.Timer timerRefresh;
        //---------------------- user interface members
        private Font titleFont;
        private Color titleColor;
        private Font descriptionFont;
        /// <summary>
        /// Computed by CalculateRects and read by the Draw methods; they stay empty until it first
        /// runs.
        /// </summary>
        protected Rectangle titleRect;
        protected Rectangle imageRect;
        protected Rectangle descriptionRect;
        private Bitmap imageMain;
        private string title;
        private string description;
        //----------------------
        public PageHeader()
        {
            InitializeComponent();
            titleFont = new Font("Microsoft Sans Serif", 14);
            // The title color copies ForeColor at construction and does not follow later ForeColor
            // changes.
            titleColor = ForeColor;
            descriptionFont = new Font("Microsoft Sans Serif", 8);
            title = "<Title>";
            description = "Description...";
            // Docked to the top so it spans the width of its container.
            this.Dock = DockStyle.Top;
        }
        //----------------
        [Localizable(true)]
        [Category("Appearance")]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                // Each text or font change re-measures the layout, which can change the control's
                // height.
                CalculateRects();
            }
        }
        //----------------
        [Category("Appearance")]
        public Font TitleFont
        {
            get
            {
                return titleFont;
            }
            set
            {
                titleFont = value;
                CalculateRects();
            }
        }       
        //----------------
        [Category("Appearance")]
        [Localizable(true)]                
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                CalculateRects();
            }
        }
        //----------------
        [Category("Appearance")]
        public Color TitleColor
        {
            get
            {
                return titleColor;
            }
            set
            {
                titleColor = value;
                // A color change only affects painting, so no re-measure is needed.
                Refresh();
            }
        }
        //----------------
        [Category("Appearance")]
        public Font DescriptionFont
        {
            get
            {
                return descriptionFont;
            }
            set
            {
                descriptionFont = value;
                CalculateRects();
            }
        }
        //----------------
        [Category("Appearance")]        
        public Bitmap ImageMain
        {
            get
            {
                return imageMain;
            }
            set
            {
                imageMain = value;
                // Only repaints. imageRect and the title position take the new image's size at the
                // next CalculateRects, for example after a resize.
                Refresh();
            }
        }       
        //----------------
        private void PageHeader_Paint(object sender, PaintEventArgs e)
        {
            // The background goes first, since the other parts are drawn over it.
            DrawBackground(e.Graphics);
            DrawMainImage(e.Graphics);
            DrawTitle(e.Graphics);
            DrawDescription(e.Graphics);
        }
        //----------------
        protected virtual void DrawBackground(Graphics g)
        {
            // Without a background image the BackColor is filled; otherwise the image is stretched
            // to the full control size.
            if (BackgroundImage == null)
            {
                Rectangle r = 
                        new Rectangle(0, 
                                      0, 
                                      this.Width, 
                                      this.Height);
                using (SolidBrush brush = new SolidBrush(BackColor))
                    g.FillRectangle(brush, r);
            }
            else
            {
                Rectangle r =
                        new Rectangle(0,
                                      0,
                                      this.Width,
                                      this.Height);

                g.DrawImage(BackgroundImage, r);
            
            }                   
        }
        //----------------
        protected virtual void DrawMainImage(Graphics g)
        {
            if (imageMain != null)
            {
                // The image is drawn at its own size from imageRect's top-left corner.
                g.DrawImage(imageMain, new Point(imageRect.Left, imageRect.Top));
            }
        }
        //----------------
        protected virtual void DrawTitle(Graphics g)
        {
            // Clipped to titleRect, with a trailing ellipsis when the title is wider than the
            // space left.
            TextRenderer.DrawText(g, 
                                  title, 
                                  titleFont, 
                                  titleRect, 
                                  titleColor,
                                  TextFormatFlags.EndEllipsis);
                                  
        }
        //----------------
        protected virtual void DrawDescription(Graphics g)
        {
            StringFormat format = new StringFormat();
            // Word-level ellipsis trimming cuts any text that does not fit the capped
            // descriptionRect height.
            format.Trimming = StringTrimming.EllipsisWord;            
            g.DrawString(description,
                         DescriptionFont,
                         SystemBrushes.WindowText,
                         descriptionRect,
                         format);
        }       
        //---------------- 
        protected virtual void CalculateRects()        
        {            
            // Reading Handle creates the window handle if none exists yet. This Graphics is used
            // only to measure the description.
            Graphics g = Graphics.FromHwnd(this.Handle);            
            //--------------------- user rect            
            Rectangle rectUser = new Rectangle(this.Padding.Left, this.Padding.Top, 0, 0);
            // The user area is the space inside the padding. With the designer size 372 x 58 and
            // padding 13, 13, 13, 3 it is (13, 13, 346, 42).
            rectUser.Width = this.Width - rectUser.Left - this.Padding.Right;
            rectUser.Height = this.Height - rectUser.Top - this.Padding.Bottom;
            //---------------------
            imageRect = new Rectangle(rectUser.Left, rectUser.Top, imageMain == null ? 32 : imageMain.Width, imageMain == null ? 32 : imageMain.Height);
            Size titleSize = TextRenderer.MeasureText(title, 
                                              titleFont);            
            // The title starts hSpace + 5 pixels to the right of the image, at 45 + 5 + 5 = 55,
            // and one pixel below the top.
            titleRect = new Rectangle(imageRect.Right + hSpace + 5, rectUser.Top + 1, titleSize.Width, titleSize.Height);            
            // The width is capped at the user width minus the title's left edge, 346 - 55 = 291 in
            // the example.
            titleRect.Width = Math.Min(titleSize.Width, rectUser.Width - titleRect.Left);            
            // Measures the description wrapped to the full user width.
            SizeF descriptionSize = g.MeasureString(description, descriptionFont, rectUser.Width);
            g.Dispose();
            // The description sits vSpace below the image, at y = 45 + 5 = 50, and two pixels left
            // of the padding. Its height is the measured height rounded up and capped at
            // maxHeight.
            descriptionRect = new Rectangle(rectUser.Left - 2, imageRect.Bottom + vSpace, rectUser.Width, Math.Min((int)Math.Ceiling(descriptionSize.Height), maxHeight));
            rectUser.Height = descriptionRect.Bottom - rectUser.Top;
            // The height is fitted to the content. A 13-pixel description ends at 50 + 13 = 63, so
            // the user height is 50 and Height = 13 + 50 + 3 = 66.
            Height = Padding.Top + rectUser.Height + Padding.Bottom;           
            Refresh();
        }
        //----------------
        private void PageHeader_Resize(object sender, EventArgs e)
        {
            // Turning the timer off and on restarts its 10 ms interval, so only the last of
            // several quick resizes leads to a recalculation.
            timerRefresh.Enabled = false;
            timerRefresh.Enabled = true;
        }
        //----------------
        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            // Runs once, then stops the timer until the next resize.
            CalculateRects();
            timerRefresh.Enabled = false;
        }

        private void PageHeader_Load(object sender, EventArgs e)
        {

        }
        //----------------
        private void PageHeader_PaddingChanged(object sender, EventArgs e)
        {
            // The padding moves the user area, so the layout is recomputed.
            CalculateRects();
        }
        //----------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // This also disposes the refresh timer, which was created inside the components
                // container.
                components.Dispose();
            }
            base.Dispose(disposing);
        }       
        //----------------
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 10;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // PageHeader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(100, 50);
            this.Name = "PageHeader";
            this.Padding = new System.Windows.Forms.Padding(13, 13, 13, 3);
            this.Size = new System.Drawing.Size(372, 58);
            this.PaddingChanged += new System.EventHandler(this.PageHeader_PaddingChanged);
            this.Load += new System.EventHandler(this.PageHeader_Load);            
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PageHeader_Paint);
            this.Resize += new System.EventHandler(this.PageHeader_Resize);
            this.ResumeLayout(false);

        }
    }
}
