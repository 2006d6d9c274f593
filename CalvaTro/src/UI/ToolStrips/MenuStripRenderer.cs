/*
 * Draws the top-level menu strip with colours from DisplayInformation.ColorTable, and hands
 * drop-down menus back to ToolStripProfessionalRenderer for their borders and backgrounds. For the
 * strip itself it paints a uniform background, top and left edges in the background colour, and
 * two underlines in the last two pixel rows. An item named menuFeedback always gets a vertical
 * gradient background. Top-level menu items that are neither highlighted nor pressed have their
 * text recoloured.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Customized renderer for drawing menus, toolstrips, statusstrips and contextmenus.
    /// </summary>
    public class MenuStripRenderer : ToolStripProfessionalRenderer
    {
        #region Constructors
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuStripRenderer()
            : base()
        {
            RoundedEdges = false;
        }

        #endregion

        #region Overridden methods

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Drop-down menus keep the base border; only the strip itself gets the custom lines
            // below.
            if (e.ToolStrip is ToolStripDropDownMenu)
            {
                base.OnRenderToolStripBorder(e);
            }
            else
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // Draws a left- and upperline:
                using (Pen borderPen = new Pen(DisplayInformation.ColorTable.MenuStripBackground))
                {
                    // The top and left edges are drawn in the background colour, so they match the
                    // fill instead of showing a border.
                    e.Graphics.DrawLine(borderPen, 0, 0, e.AffectedBounds.Width, 0);
                    e.Graphics.DrawLine(borderPen, 0, 0, 0, e.AffectedBounds.Height);
                }

                // Draws two underlines:
                using (Pen firstUnderlinePen = new Pen(DisplayInformation.ColorTable.MenuStripFirstUnderline))
                {
                    // The two underlines take the last two rows. For a strip 24 pixels high, the
                    // first is at y 22 and the second at y 23, so the second colour forms the
                    // bottom edge.
                    e.Graphics.DrawLine(firstUnderlinePen, 0, e.AffectedBounds.Height - 2, e.AffectedBounds.Width,
                        e.AffectedBounds.Height - 2);
                }

                using (Pen secondUnderlinePen = new Pen(DisplayInformation.ColorTable.MenuStripSecondUnderline))
                {
                    e.Graphics.DrawLine(secondUnderlinePen, 0, e.AffectedBounds.Height - 1, e.AffectedBounds.Width,
                        e.AffectedBounds.Height - 1);
                }
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is ToolStripDropDownMenu)
            {
                base.OnRenderToolStripBackground(e);
            }
            else
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                LinearGradientMode lgm = LinearGradientMode.Horizontal;

                using (LinearGradientBrush lgb = new LinearGradientBrush(e.AffectedBounds,
                    DisplayInformation.ColorTable.MenuStripBackground,
                    DisplayInformation.ColorTable.MenuStripBackground,
                    lgm))
                {
                    e.Graphics.FillRectangle(lgb, e.AffectedBounds);
                }
            }
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // The check is by item name, so an item with any other name, including a renamed
            // feedback item, gets the default rendering.
            if (e.Item.Name == "menuFeedback")
            {
                // We want a gradient on the background.
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                LinearGradientMode lgm = LinearGradientMode.Vertical;
                // The rectangle is in the item's own coordinates, starting at 0,0 and covering its
                // full width and height.
                Rectangle r = new Rectangle(0, 0, e.Item.Width, e.Item.Height);

                // Selected means highlighted by mouse or keyboard. The highlighted state uses the
                // checked-button gradient and the idle state uses the selected-button gradient, so
                // the item is filled even when nothing points at it.
                if (e.Item.Selected)
                {
                    using (LinearGradientBrush lgb = new LinearGradientBrush(r, ProfessionalColors.ButtonCheckedGradientBegin,
                        ProfessionalColors.ButtonCheckedGradientEnd, lgm))
                    {
                        e.Graphics.FillRectangle(lgb, r);
                    }
                }
                else
                {
                    using (LinearGradientBrush lgb = new LinearGradientBrush(r, ProfessionalColors.ButtonSelectedGradientBegin,
                        ProfessionalColors.ButtonSelectedGradientEnd, lgm))
                    {
                        e.Graphics.FillRectangle(lgb, r);
                    }
                }
            }
            
            // This is the way everything else should be done: the default way.
            else
            {
                base.OnRenderMenuItemBackground(e);
            }
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            LinearGradientMode lgm = LinearGradientMode.Horizontal;

            using (LinearGradientBrush lgb = new LinearGradientBrush(e.AffectedBounds,
                DisplayInformation.ColorTable.MenuStripImageMargin,
                DisplayInformation.ColorTable.MenuStripImageMargin,
                lgm))
            {
                e.Graphics.FillRectangle(lgb, e.AffectedBounds);
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Recolouring applies only to ToolStripMenuItem entries on the strip itself that are
            // neither highlighted nor pressed. Highlighted, pressed and drop-down items keep the
            // colour the base renderer chose.
            if ((!(e.ToolStrip is ToolStripDropDownMenu)) && (!e.Item.Selected) &&
                (e.Item is ToolStripMenuItem) && (!((e.Item as ToolStripMenuItem).Pressed)))
            {
                // Change the default text color to the main color for all non-selected,
                // non-pressed menuitems.
                e.TextColor = DisplayInformation.ColorTable.Text;
            }

            // Called after the colour change, so the base draws the text with the adjusted
            // TextColor.
            base.OnRenderItemText(e);
        }
        #endregion
    }
}
