/*
 * Draws the secondary toolstrip with a bottom border line and a uniform background from
 * DisplayInformation.ColorTable. It paints no button backgrounds and instead marks highlighted or
 * checked buttons by drawing their text bold.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Customized renderer for drawing the "secondary toolstrip".
    /// </summary>
    public class SecondaryToolStripRendered : ToolStripProfessionalRenderer
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecondaryToolStripRendered()
            : base()
        {
            RoundedEdges = false;
        }
        #endregion

        #region Overridden methods

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            using (Pen borderPen = new Pen(DisplayInformation.ColorTable.SecondaryToolStripBorder))
            {
                // Only the bottom row, at Height - 1, is drawn, so the strip has no top or side
                // border.
                e.Graphics.DrawLine(borderPen, 0, e.AffectedBounds.Height - 1, e.AffectedBounds.Width,
                    e.AffectedBounds.Height - 1);
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            LinearGradientMode lgm = LinearGradientMode.Horizontal;

            using (LinearGradientBrush lgb = new LinearGradientBrush(e.AffectedBounds,
                DisplayInformation.ColorTable.SecondaryToolStripBackground,
                DisplayInformation.ColorTable.SecondaryToolStripBackground,
                lgm))
            {
                e.Graphics.FillRectangle(lgb, e.AffectedBounds);
            }
        }

        /// <summary>
        /// Leaving this empty suppresses the hover and checked fills, so the bold text set in
        /// OnRenderItemText is the only visible state cue.
        /// </summary>
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // We don't render any background.
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            ToolStripButton tsb = e.Item as ToolStripButton;
            Font created = null;

            if (tsb != null)
            {
                if ((e.Item.Selected) || (tsb.Checked))
                {
                    // A new Font is built for every text draw, keeping the family and size, and
                    // created records it so it can be released afterwards. The font the event
                    // arrived with is not disposed here.
                    e.TextFont = created = new Font(e.TextFont.FontFamily, e.TextFont.Size, FontStyle.Bold);
                }
                else
                {
                    e.TextFont = created = new Font(e.TextFont.FontFamily, e.TextFont.Size, FontStyle.Regular);
                }
            }

            base.OnRenderItemText(e);

            if (created != null)
            {
                // Disposed only after base.OnRenderItemText has drawn with it; for non-button
                // items created stays null and nothing is disposed.
                created.Dispose();
            }
        }
        #endregion
    }
}
