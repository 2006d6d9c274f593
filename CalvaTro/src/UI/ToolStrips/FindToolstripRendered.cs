/*
 * Draws the find toolstrip with colours from DisplayInformation.ColorTable: a single bottom border
 * line, a uniform FindToolStripBackground fill, and image margins in the menu strip's margin
 * colour. Drop-downs opened from the strip get the base renderer's background instead.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Customized renderer for drawing the "find toolstrip".
    /// </summary>
    public class FindToolStripRendered : ToolStripProfessionalRenderer
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public FindToolStripRendered()
            : base()
        {
            // Turns off the base renderer's rounded corners, so the strip keeps the square edges
            // drawn here.
            RoundedEdges = false;
        }
        #endregion

        #region Overridden methods

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            using (Pen borderPen = new Pen(DisplayInformation.ColorTable.FindToolStripBorder))
            {
                // Only the bottom row is drawn, at Height - 1 because rows run from 0 to Height -
                // 1; a strip 30 pixels high gets its line at y 29.
                e.Graphics.DrawLine(borderPen, 0, e.AffectedBounds.Height - 1, e.AffectedBounds.Width,
                    e.AffectedBounds.Height - 1);
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // Drop-downs also pass through this renderer, so they are sent to the base to keep the
            // standard menu background.
            if (e.ToolStrip is ToolStripDropDown)
            {
                base.OnRenderToolStripBackground(e);
            }
            else
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                LinearGradientMode lgm = LinearGradientMode.Horizontal;

                using (LinearGradientBrush lgb = new LinearGradientBrush(e.AffectedBounds,
                    DisplayInformation.ColorTable.FindToolStripBackground,
                    DisplayInformation.ColorTable.FindToolStripBackground,
                    lgm))
                {
                    e.Graphics.FillRectangle(lgb, e.AffectedBounds);
                }
            }
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            LinearGradientMode lgm = LinearGradientMode.Horizontal;

            // Uses the MenuStripImageMargin colour for both gradient ends, so the margin is filled
            // with one uniform colour.
            using (LinearGradientBrush lgb = new LinearGradientBrush(e.AffectedBounds,
                DisplayInformation.ColorTable.MenuStripImageMargin,
                DisplayInformation.ColorTable.MenuStripImageMargin,
                lgm))
            {
                e.Graphics.FillRectangle(lgb, e.AffectedBounds);
            }
        }
        #endregion
    }
}
