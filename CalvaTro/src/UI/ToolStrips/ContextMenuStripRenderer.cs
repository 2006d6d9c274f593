/*
 * Paints the image margin of context menus in the ContextMenuImageMargin colour from the shared
 * DisplayInformation.ColorTable, and leaves the rest of the drawing to
 * ToolStripProfessionalRenderer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Customized renderer for drawing menus, toolstrips, statusstrips and contextmenus.
    /// </summary>
    public class ContextMenuStripRenderer : ToolStripProfessionalRenderer
    {
        #region Constructors
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public ContextMenuStripRenderer()
            : base()
        {
        }

        #endregion

        #region Overridden methods

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            LinearGradientMode lgm = LinearGradientMode.Horizontal;

            // The begin and end colours are the same, so the horizontal gradient fills the whole
            // margin with one uniform colour; the brush is disposed when the block ends.
            using (LinearGradientBrush lgb = new LinearGradientBrush(e.AffectedBounds,
                DisplayInformation.ColorTable.ContextMenuImageMargin,
                DisplayInformation.ColorTable.ContextMenuImageMargin,
                lgm))
            {
                e.Graphics.FillRectangle(lgb, e.AffectedBounds);
            }
        }
        #endregion
    }
}
