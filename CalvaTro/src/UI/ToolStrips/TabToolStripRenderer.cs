/*
 * Draws a tab strip built from TabStripButton items. The button whose TabSelected is true looks
 * like a raised tab joined to the area below, and a highlighted tab gets a lighter outline.
 * OnRenderToolStripBorder draws the strip's underline and then patches over it where tabs stand.
 * OnRenderButtonBackground draws each tab's outline and fill inside the item, and OnRenderItemText
 * picks the text colour. All colours come from DisplayInformation.ColorTable, and the geometry
 * uses TabStripButton.Bounds, which is 10 pixels wider than the base bounds.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Customized renderer for drawing tab toolstrips.
    /// </summary>
    public class TabToolStripRenderer : ToolStripProfessionalRenderer
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public TabToolStripRenderer()
            : base()
        {
            // We don't want rounded edges:
            RoundedEdges = false;
        }
        #endregion


        #region Overridden methods

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Draw the underline:
            using (Pen borderPen = new Pen(DisplayInformation.ColorTable.TabStripBorder))
            {
                // The underline spans the whole strip in the last row; selected tabs then paint
                // over their part of it.
                g.DrawLine(borderPen, 0, e.AffectedBounds.Height - 1, e.AffectedBounds.Width,
                    e.AffectedBounds.Height - 1);

                // Check for selected tabs:
                for (int i = 0; i < e.ToolStrip.Items.Count; i++)
                {
                    TabStripButton tsb = e.ToolStrip.Items[i] as TabStripButton;

                    if ((tsb != null) && (tsb.TabSelected))
                    {
                        // Draw the tab:
                        using (Pen backgroundEndPen = new Pen(DisplayInformation.ColorTable.SelectedTabBackgroundEnd))
                        {
                            // Rows Height - 1 to Height - 3 are painted in the selected tab's
                            // bottom colour across its span, erasing the underline so the tab
                            // merges with the area below. The bottom row starts one pixel further
                            // left. For a strip 25 high and a tab from x 40 to 130, row 24 runs
                            // from 39 to 130, and rows 23 and 22 run from 40 to 129.
                            g.DrawLine(backgroundEndPen, tsb.Bounds.Left - 1, e.AffectedBounds.Height - 1,
                                tsb.Bounds.Right, e.AffectedBounds.Height - 1);

                            g.DrawLine(backgroundEndPen, tsb.Bounds.Left, e.AffectedBounds.Height - 2,
                                tsb.Bounds.Right - 1, e.AffectedBounds.Height - 2);

                            g.DrawLine(backgroundEndPen, tsb.Bounds.Left, e.AffectedBounds.Height - 3,
                                tsb.Bounds.Right - 1, e.AffectedBounds.Height - 3);
                        }

                        // Draw the shadow:
                        using (Pen shadowPen = new Pen(DisplayInformation.ColorTable.SelectedTabShadow))
                        {
                            // A one-pixel shadow runs down the tab's right edge, from Y + 3 to
                            // Height - 4, stopping above the repainted rows.
                            g.DrawLine(shadowPen, tsb.Bounds.Right, e.AffectedBounds.Y + 3,
                                tsb.Bounds.Right, e.AffectedBounds.Height - 4);
                        }

                        // Draw the borders:
                        g.DrawArc(borderPen, tsb.Bounds.Left - 1, e.AffectedBounds.Height - 3, 2, 2,
                            180, 90);

                        // Each arc sits in a 2 by 2 box whose top is at Height - 3. Sweeping 90
                        // degrees from 180 on the left and from 270 on the right, they are the
                        // upper-left and upper-right quarters of a small circle at the tab's
                        // bottom corners.
                        g.DrawArc(borderPen, tsb.Bounds.Right - 2, e.AffectedBounds.Height - 3, 2, 2,
                            270, 90);
                    }
                    
                    // Check for focused tabs:
                    else if ((tsb != null) && (tsb.Selected))
                    {
                        // Hide the underline:
                        g.SmoothingMode = SmoothingMode.Default;
                        // Reached for a tab that is highlighted but not TabSelected. With
                        // smoothing off, the lines land on whole pixels. Row Height - 2 is drawn
                        // in the border colour and then covered by the focused colour from Left +
                        // 1 to Right - 2, leaving one border pixel at each end.
                        g.DrawLine(borderPen, tsb.Bounds.Left, e.AffectedBounds.Height - 2, tsb.Bounds.Right - 1,
                            e.AffectedBounds.Height - 2);

                        // Draw another underline:
                        using (Pen focusedTabBackgroundPen = new Pen(DisplayInformation.ColorTable.FocusedTabBackground))
                        {
                            g.DrawLine(focusedTabBackgroundPen, tsb.Bounds.Left + 1, e.AffectedBounds.Height - 2,
                                tsb.Bounds.Right - 2, e.AffectedBounds.Height - 2);
                        }
                    }
                }
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            LinearGradientMode lgm = LinearGradientMode.Horizontal;

            // Draw the background:
            using (LinearGradientBrush lgb = new LinearGradientBrush(e.AffectedBounds,
                DisplayInformation.ColorTable.TabStripBackground,
                DisplayInformation.ColorTable.TabStripBackground, lgm))
            {
                // The gradient ends are equal, so the whole strip gets a uniform
                // TabStripBackground fill.
                e.Graphics.FillRectangle(lgb, e.AffectedBounds);
            }
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // If the tab is selected, we give it a special treatment:
            TabStripButton tsb = e.Item as TabStripButton;
            
            if ((tsb != null) && (tsb.TabSelected))
            {
                // Render the tab:
                Rectangle r = new Rectangle(0, 0, tsb.Bounds.Width - 1,
                    tsb.Bounds.Height - 1);

                using (GraphicsPath gp = new GraphicsPath())
                {
                    // The outline goes up the left side, rounds the top-left corner with a 2 by 2
                    // arc, crosses the top, rounds the top-right corner and comes down the right
                    // side, leaving the bottom open. For Bounds 90 by 25, r spans x 0 to 89 and y
                    // 0 to 24, so the top line runs from x 2 to 87.
                    gp.AddLine(r.Left, r.Bottom, r.Left, r.Top + 2);
                    gp.AddArc(r.Left, r.Top + 1, 2, 2, 180, 90);
                    gp.AddLine(r.Left + 2, r.Top, r.Right - 2, r.Top);
                    gp.AddArc(r.Right - 2, r.Top + 1, 2, 2, 270, 90);
                    gp.AddLine(r.Right, r.Top + 2, r.Right, r.Bottom);

                    using (Pen borderPen = new Pen(DisplayInformation.ColorTable.TabStripBorder))
                    {
                        g.DrawPath(borderPen, gp);
                    }
                }

                // Create an extra pen to cover the hardline that the sides of the tab make:
                using (Pen backgroundPen = new Pen(DisplayInformation.ColorTable.SelectedTabBackground))
                {
                    // These lines run one pixel inside each side, in the selected background
                    // colour, from the bottom up to Top + 2.
                    g.DrawLine(backgroundPen, r.Left + 1, r.Bottom, r.Left + 1, r.Top + 2);
                    g.DrawLine(backgroundPen, r.Right - 1, r.Top + 2, r.Right - 1, r.Bottom);
                }

                // Hide the backgroundcolor:
                g.SmoothingMode = SmoothingMode.Default;

                LinearGradientMode lgm = LinearGradientMode.Vertical;

                // Create an extra rectangle to cover the remains of the original background:
                Rectangle r1 = new Rectangle(e.Item.ContentRectangle.X,
                    e.Item.ContentRectangle.Y - 1, e.Item.ContentRectangle.Width, 4);

                // The top band starts one pixel above the content rectangle and is 4 rows high,
                // fading downward from SelectedTabBackgroundBegin to SelectedTabBackgroundEnd.
                using (LinearGradientBrush lgb = new LinearGradientBrush(r1,
                    DisplayInformation.ColorTable.SelectedTabBackgroundBegin,
                    DisplayInformation.ColorTable.SelectedTabBackgroundEnd, lgm))
                {
                    e.Graphics.FillRectangle(lgb, r1);
                }

                // Create another background:
                r1 = new Rectangle(e.Item.ContentRectangle.X,
                    e.Item.ContentRectangle.Y + 3, e.Item.ContentRectangle.Width,
                    e.Item.ContentRectangle.Height - 2);

                using (SolidBrush backgroundBrush = new SolidBrush(DisplayInformation.ColorTable.SelectedTabBackgroundEnd))
                {
                    // The body starts at content Y + 3, the row right below the band, and uses the
                    // band's end colour so the two meet without a seam. With content at y 2 and
                    // height 21, the band covers rows 1 to 4 and the body rows 5 to 23.
                    e.Graphics.FillRectangle(backgroundBrush, r1);
                }
            }

            // Check if the tabstripbutton is focused and not selected:
            else if ((tsb != null) && (tsb.Selected))
            {
                // Hide the selection frame that Windows makes:
                g.SmoothingMode = SmoothingMode.Default;

                // For a highlighted tab, the fill reaches one pixel left of and above the content
                // rectangle, and is two pixels wider and four taller; content 74 by 21 gives a
                // fill of 76 by 25.
                Rectangle r1 = new Rectangle(e.Item.ContentRectangle.X - 1,
                    e.Item.ContentRectangle.Y - 1, e.Item.ContentRectangle.Width + 2,
                    e.Item.ContentRectangle.Height + 4);

                using (SolidBrush backgroundBrush = new SolidBrush(DisplayInformation.ColorTable.FocusedTabBackground))
                {
                    e.Graphics.FillRectangle(backgroundBrush, r1);
                }

                // Render the tab:
                g.SmoothingMode = SmoothingMode.AntiAlias;

                Rectangle r = new Rectangle(0, 0, tsb.Bounds.Width - 1,
                    tsb.Bounds.Height - 1);

                using (GraphicsPath gp = new GraphicsPath())
                {
                    // This is the same outline shape as the selected tab, but both sides run 2
                    // pixels past r.Bottom.
                    gp.AddLine(r.Left, r.Bottom + 2, r.Left, r.Top + 2);
                    gp.AddArc(r.Left, r.Top + 1, 2, 2, 180, 90);
                    gp.AddLine(r.Left + 2, r.Top, r.Right - 2, r.Top);
                    gp.AddArc(r.Right - 2, r.Top + 1, 2, 2, 270, 90);
                    gp.AddLine(r.Right, r.Top + 2, r.Right, r.Bottom + 2);

                    using (Pen borderPen = new Pen(DisplayInformation.ColorTable.TabStripBorder))
                    {
                        g.DrawPath(borderPen, gp);
                    }
                }
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Only TabStripButton items get a tab text colour; other items keep the base colour,
            // but every item gets the wider text rectangle below.
            TabStripButton tsb = e.Item as TabStripButton;
            // Different ForeColors for selected and unselected tabs:
            if ((tsb!= null) && (tsb.TabSelected))
            {
                e.TextColor = DisplayInformation.ColorTable.SelectedTabText;
            }
            else if ((tsb != null) && (!tsb.TabSelected))
            {
                e.TextColor = DisplayInformation.ColorTable.TabText;
            }

            // Extra pixels to fit the text into the text rectangle:
            e.TextRectangle = new Rectangle(e.TextRectangle.X, e.TextRectangle.Y, e.TextRectangle.Width + 3,
                e.TextRectangle.Height);

            base.OnRenderItemText(e);
        }

        #endregion
    }
}
