/*
 * A Windows Forms control that shows one task entry: an image, a clickable title and a wrapped
 * description beside it. CalculateRects works out the image, title, description and hover
 * rectangles from Padding, the image size and measured text, then sets the control's own height to
 * fit. The text and font setters, Load, padding changes and a restartable size-change timer all
 * call it. Paint draws the background and optional hover gradient, then the image, title and
 * description. Mouse hits on the title or image and the Return key invoke the Clicked handlers,
 * and hit testing uses the rectangles from the last layout pass.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace CalvaTro.UI
{
	/// <summary>
	/// Summary description for taskpadItem.
	/// </summary>
	[Localizable(true)]
	public class TaskPadItem : UserControl
	{			
		/// <summary>
		/// Vertical gap in pixels between the bottom of the title and the top of the description.
		/// </summary>
		const int vSpace = 4;
		const int hSpace = 5;
		
		Font titleFont, descriptionFont, hoverTitleFont;
		Color titleColor, descriptionColor;
		/// <summary>
		/// Set by CalculateRects and read by the draw methods and HitTest, so they reflect the last
		/// layout, not the current properties.
		/// </summary>
		Rectangle titleRect, imageRect, descriptionRect, selectionRect;
		Bitmap imageMain;
		string title, description;
		/// <summary>
		/// Caps the wrap width passed to MeasureString for the description. The setter does not
		/// re-run layout, so a new value shows on the next CalculateRects call.
		/// </summary>
		int maximumDescriptionWidth=800;
		/// <summary>
		/// mouseIsInsideControl is kept by MouseEnter and MouseLeave, and mouseIsOverTitle by
		/// MouseMove. Together with hotTrack they decide the hover gradient and the underlined
		/// title.
		/// </summary>
		bool hotTrack=true, mouseIsInsideControl=false, mouseIsOverTitle=false;

		public delegate void ClickedDelegate();
		private ClickedDelegate clickedHandlers;
		/// <summary>
		/// The accessors keep subscribers in clickedHandlers, which is invoked directly from
		/// MouseDown and ProcessCmdKey.
		/// </summary>
		public event ClickedDelegate Clicked
		{
			add { clickedHandlers += value; }
			remove { clickedHandlers -= value; }
		}	   

		public TaskPadItem()
		{	
			InitializeComponent();
			this.GotFocus += new EventHandler(TaskPadItem_GotFocus);
			this.LostFocus += new EventHandler(TaskPadItem_LostFocus);			

			titleFont = new Font("Verdana", 8f, FontStyle.Bold);
			// The hover font is the title font plus underline. The TitleFont setter rebuilds it so
			// the two stay in step.
			hoverTitleFont = new Font(titleFont, titleFont.Style | FontStyle.Underline);
			titleColor=Color.FromArgb(0,102,204);

			descriptionFont = new Font("Verdana", 8f);
			descriptionColor = Color.Black;
			
			title = "<Title>";
			description = "Description...";
			// Docking to the top lets several items stack vertically in their parent.
			Dock = DockStyle.Top;
		}

		[Category("Appearance"),Localizable(true)]
		public string Title
		{
			get { return this.title; }
			set
			{
				this.title = value;				
				// The title's measured size sets the title width and the description's top, so a
				// change needs a full relayout.
				CalculateRects();
			}
		}

		[Category("Appearance")]
		public Font TitleFont
		{
			get { return this.titleFont; }
			set
			{
				this.titleFont = value;
				this.hoverTitleFont = new Font(titleFont, titleFont.Style | FontStyle.Underline);
				CalculateRects();
			}
		}

		[Category("Appearance"), Localizable(true)]
		public string Description
		{
			get { return this.description; }
			set
			{
				this.description = value;				
				CalculateRects();
			}
		}

		[Category("Appearance")]
		public Color TitleColor
		{
			get { return this.titleColor; }
			set
			{
				this.titleColor = value;
                // A colour change affects no sizes, so a repaint is enough.
                this.Refresh();
			}
		}

		[Category("Appearance")]
		public Font DescriptionFont
		{
			get { return this.descriptionFont; }
			set
			{
				this.descriptionFont = value;
				CalculateRects();
			}
		}
		
		[Category("Appearance")]
		public Color DescriptionColor
		{
			get { return this.descriptionColor; }
			set
			{
				this.descriptionColor = value;
                this.Refresh();
			}
		}
				
		[Category("Appearance")]
		public Bitmap ImageMain
		{
			get { return this.imageMain; }
			set
			{
				imageMain = value;
				// The image size drives imageRect and the title's left edge, but those only move
				// on the next CalculateRects.
				this.Refresh();
			}
		}
				
		[Category("Layout")]
		public int MaximumDescriptionWidth
		{
			get { return this.maximumDescriptionWidth; }
			set {maximumDescriptionWidth = value; }
		}
		
		[Category("Layout")]
		public bool HotTrack
		{
			get { return this.hotTrack; }
			set {hotTrack=value; }
		}

		/// <summary>
		/// Traces the outline clockwise from the top-left corner: four quarter arcs, each in a
		/// square of side 2*cornerRadius, joined by the straight edges. The caller owns the
		/// returned path and must dispose it.
		/// </summary>
		internal static GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
		{	
			GraphicsPath roundedRect=new GraphicsPath();
			roundedRect.AddArc(rect.X, rect.Y, cornerRadius*2, cornerRadius*2, 180, 90);
			roundedRect.AddLine(rect.X+cornerRadius, rect.Y, rect.Right-cornerRadius*2, rect.Y);
			roundedRect.AddArc(rect.X+rect.Width-cornerRadius*2,rect.Y, cornerRadius*2, cornerRadius*2,270,90);
			roundedRect.AddLine(rect.Right, rect.Y+cornerRadius*2, rect.Right, rect.Y+rect.Height-cornerRadius*2);
			roundedRect.AddArc(rect.X+rect.Width-cornerRadius*2, rect.Y+rect.Height-cornerRadius*2,cornerRadius*2,cornerRadius*2,0,90);
			roundedRect.AddLine(rect.Right-cornerRadius*2, rect.Bottom, rect.X+cornerRadius*2, rect.Bottom);
			roundedRect.AddArc(rect.X,rect.Bottom-cornerRadius*2,cornerRadius*2,cornerRadius*2,90,90);
			roundedRect.AddLine(rect.X, rect.Bottom-cornerRadius*2,rect.X,rect.Y+cornerRadius*2);
			roundedRect.CloseFigure();
			return roundedRect;
		}
        private void TaskPadItem_Paint(object sender, PaintEventArgs e)
        {
            // Drawing order matters: the white fill and gradient go first, and the image and text
            // are painted over them.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            DrawBackground(e.Graphics);
            DrawMainImage(e.Graphics);
            DrawTitle(e.Graphics);
            DrawDescription(e.Graphics);
        }

		protected virtual void DrawBackground(Graphics g)
		{
			Rectangle full=new Rectangle(0,0,this.Width, Height);
			g.FillRectangle(Brushes.White, full);
			// Paint supplies no mouse position, so the current screen cursor position is converted
			// to client coordinates to test it against selectionRect.
			Point client=PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y));			
			if(hotTrack && mouseIsInsideControl && selectionRect.Contains(client))
			{
				this.DrawGradientSelection(g);
			}			
		}
		
		protected virtual void DrawGradientSelection(Graphics g)
		{
            if (this.DesignMode)
                return;
			Color borderColor=Color.FromArgb(218,242,252);
			Color topColor=Color.FromArgb(249,253,255);
			Color bottomColor=Color.FromArgb(237,249,255);
			LinearGradientBrush selectionBrush = new LinearGradientBrush(selectionRect, topColor, bottomColor, LinearGradientMode.Vertical);
			// Uses a corner radius of 2 pixels, and the same rectangle as the gradient brush so
			// the colours span the whole outline.
			using(GraphicsPath roundedRect=TaskPadItem.CreateRoundedRectanglePath(selectionRect, 2))
			{
				g.FillPath(selectionBrush, roundedRect);
				g.DrawPath(new Pen(borderColor, 1.0f), roundedRect);
			}
		}

		protected virtual void DrawMainImage(Graphics g)
		{
			if (imageMain!=null)
			{
				g.DrawImage(imageMain, imageRect.Left, imageRect.Top);
			}
		}

		protected virtual void DrawTitle(Graphics g)
		{
			// The focus cue covers only the title area.
			if(this.Focused)
			{
				ControlPaint.DrawFocusRectangle(g, titleRect);			
			}
			if (mouseIsOverTitle)
			{
				TextRenderer.DrawText(g, title, hoverTitleFont, titleRect, titleColor, TextFormatFlags.EndEllipsis);
				return;
			}

			TextRenderer.DrawText(g, title, titleFont, titleRect, titleColor, TextFormatFlags.EndEllipsis);
		}

		protected virtual void DrawDescription(Graphics g)
		{
			// The description is drawn with GDI+ DrawString, the same API CalculateRects uses to
			// measure it, so the wrapped lines fit the computed height.
			StringFormat sf = new StringFormat();
			sf.Trimming = StringTrimming.EllipsisCharacter;
			using (SolidBrush brush = new SolidBrush(descriptionColor))
				g.DrawString(description, descriptionFont, brush, descriptionRect, sf);
		}

		private void TaskPadItem_SizeChanged(object sender, EventArgs e)
		{
			// Turning the timer off and on restarts its 10 ms wait, so a burst of resizes triggers
			// only one layout. The height that layout sets can fire SizeChanged again, but the
			// next pass computes the same height and so the cycle stops.
			timerRefresh.Enabled=false;
			timerRefresh.Enabled=true;
		}

		private void TaskPadItem_PaddingChanged(object sender, EventArgs e)
		{
			CalculateRects();
		}

		private void TaskPadItem_Load(object sender, EventArgs e)
		{
			CalculateRects();
		}

		protected virtual void CalculateRects()
		{		
			Graphics g=this.CreateGraphics();
			// Only the left padding sets this value, and the hover rectangle grows by it on all
			// four sides.
			int halfPadding = Padding.Left/2;
				
			// calculate general layout
			Rectangle layout=new Rectangle(Padding.Left, Padding.Top, 0,0);
			layout.Width = Width- layout.Left-Padding.Right;
			layout.Height = Height- layout.Top-Padding.Bottom;			
			
			// calc image Rect
			imageRect = new Rectangle(layout.Left, layout.Top, 
				imageMain==null?32:imageMain.Width, 
				imageMain==null?32:imageMain.Height);			

			// calculate title rect
			Size fullTitle=TextRenderer.MeasureText(title, titleFont);
			// The title starts 10 px right of the image, which counts as 32x32 when there is no
			// bitmap.
			titleRect = new Rectangle(imageRect.Right+10, layout.Top, fullTitle.Width, fullTitle.Height);
			// Example: Width 300 with padding 5 on each side gives layout.Width 290. The image
			// spans x 5 to 37, so the title starts at 47 and its width is capped at 290-47=243.
			titleRect.Width = Math.Min(fullTitle.Width, (layout.Width)-titleRect.Left);
			
			// calc desc rect
			int maxDescWidth = Math.Min(maximumDescriptionWidth, layout.Width-titleRect.Left);			
			// MeasureString wraps at maxDescWidth, and Math.Ceiling rounds up so the last line is
			// not clipped.
			SizeF descriptionSize=g.MeasureString(description, descriptionFont, maxDescWidth);
			descriptionRect = new Rectangle(titleRect.Left, titleRect.Bottom+vSpace, (int)Math.Ceiling(descriptionSize.Width), (int)Math.Ceiling(descriptionSize.Height));
		   
			// calc img/desc rect for height
			int imgheight = imageMain==null?32:imageMain.Height;
			// The content height is the taller of the image (32 when absent) and the stack of
			// title plus description.
			layout.Height = Math.Max(imgheight, descriptionRect.Bottom-layout.Top);
			// Setting Height here raises SizeChanged, which restarts timerRefresh.
			this.Height=Padding.Top + layout.Height + Padding.Bottom;

			// calc the select rect
			selectionRect=layout;
			// For example, with Padding.Left 6 the hover rectangle extends 3 px beyond the content
			// area on every side.
			selectionRect.Inflate(halfPadding, halfPadding);

			this.Refresh();
			g.Dispose();
		}

		private void timerRefresh_Tick(object sender, EventArgs e)
		{
			CalculateRects();
			// Disabling the timer after one layout makes each restart fire only once.
			timerRefresh.Enabled=false;
		}

		private void TaskPadItem_MouseMove(object sender, MouseEventArgs e)
		{			
			// Both the title and the image show a hand cursor, but only the title gets underlined.
			HitTestData hit=HitTest(e.X, e.Y);			
			if (hit.Position==HitTestPosition.Title)
			{					
				mouseIsOverTitle=true;					
				Cursor=Cursors.Hand;
			}
			else if (hit.Position==HitTestPosition.Image)
			{
				Cursor=Cursors.Hand;
				mouseIsOverTitle=false;
			}
			else
			{
				mouseIsOverTitle=false;					
				Cursor=Cursors.Arrow;
			}
			// Repainting on every move lets DrawBackground show or hide the gradient as the cursor
			// enters or leaves selectionRect.
			Refresh();				
		}

		private void TaskPadItem_MouseDown(object sender, MouseEventArgs e)
		{
			HitTestData hit=HitTest(e.X, e.Y);			
			if (hit.Position==HitTestPosition.Title)
			{					
				// clickedHandlers is null while nobody subscribes.
				if (clickedHandlers!=null) 
                {
                    clickedHandlers();
                }
				
				Refresh();
			}
            else if (hit.Position == HitTestPosition.Image)
            {
                if (clickedHandlers != null) { clickedHandlers(); }
            }
		}

		private void TaskPadItem_MouseLeave(object sender, EventArgs e)
		{
			Cursor=Cursors.Arrow;
			mouseIsInsideControl=false;
			mouseIsOverTitle=false;
			Refresh();
		}

		private void TaskPadItem_MouseEnter(object sender, EventArgs e)
		{
			mouseIsInsideControl=true;
			Refresh();
		}

		public enum HitTestPosition
		{
			None,
			Image,
			Title,
			Description
		}

		public class HitTestData
		{
			public HitTestPosition Position;
		}

		public virtual HitTestData HitTest(int x, int y)
		{
			HitTestData data = new HitTestData();
			data.Position=HitTestPosition.None;
			// The title is tested second, so it wins where it overlaps the image. The image counts
			// only when a bitmap is set. Description is never returned.
			if (imageMain!=null&&imageRect.Contains(x,y))
			{
				data.Position=HitTestPosition.Image;
			}
			if(titleRect.Contains(x,y))
			{
				data.Position=HitTestPosition.Title;
			}			
			return data;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Return only reaches here while the control has focus. The key is still passed to the
			// base handler afterwards.
			if(keyData==Keys.Return)
			{
				if (clickedHandlers!=null) clickedHandlers();
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}
		
		private void TaskPadItem_LostFocus(object sender, EventArgs e)
		{
			Refresh();
		}
		
		private void TaskPadItem_GotFocus(object sender, EventArgs e)
		{
			Refresh();		
		}
		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The components container owns timerRefresh, so disposing it also disposes the
				// timer.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private System.ComponentModel.IContainer components;
		private Timer timerRefresh;

		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskPadItem));
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 10;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // TaskPadItem
            // 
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

    }
}
